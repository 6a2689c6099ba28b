/// <summary>
/// Server status values; OK is the default, followed by NO_MATCH_VERSION and MAINTENENCE.
/// </summary>
public enum StatusServer
{
    OK,
    NO_MATCH_VERSION,
    MAINTENENCE
}
