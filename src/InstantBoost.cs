/// <summary>
/// Two boost choices: Boost is 0 and Advertise follows as 1.
/// </summary>
public enum InstantBoost
{
    Boost = 0,
    Advertise,
}
