/// <summary>
/// Two music themes; Normal is the default value, 0.
/// </summary>
public enum MusicTheme
{
    Normal,

    Battle
}
