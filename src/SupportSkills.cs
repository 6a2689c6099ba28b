/// <summary>
/// Support skill ids run from 0 to 3, from Shield to JammingDevice.
/// </summary>
public enum SupportSkills
{
    Shield = 0,

    Nitro = 1,

    Repair = 2,

    JammingDevice = 3
};
