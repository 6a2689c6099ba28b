/// <summary>
/// Map identifiers run from 0 to 2; City is the default value.
/// </summary>
public enum MapName
{
    City = 0,

    Desert = 1,

    Colosseum = 2,
}
