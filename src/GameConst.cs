/// <summary>
/// Fixed limits of the game's own screens.
/// </summary>
public class GameConst
{
    /// <summary>
    /// Lines the lobby chat log keeps; the oldest line is dropped beyond it.
    /// </summary>
    public const int MAX_LINE_CHAT = 50;
}
