/// <summary>
/// Graph debug display choices; Areas is the default value, 0.
/// </summary>
public enum GraphDebugMode
{
    Areas,
    G,
    H,
    F,
    Penalty,
    Connections,

    Tags
}
