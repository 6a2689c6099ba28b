/// <summary>
/// Match values in force for the current game. GameTime and RequireTimeToQuitGame come from the
/// room variables "gameTime" and "quitTime" when the match server joins its room; the others are
/// fixed here.
/// </summary>
public static class GameLogic
{
    /// <summary>
    /// Match length in seconds; the countdown starts from it and never rises above it.
    /// </summary>
    public static int GameTime;
    public static int RequireTimeToQuitGame;

    /// <summary>
    /// Capture the Point ends when a team reaches this score. Scores are sbyte, so it must stay at
    /// or below 127; overtime starts above 90.
    /// </summary>
    public static int LimitCapturePoint = 100;

    #region Colosseum flame traps
    /// <summary>
    /// Seconds of play before the traps may start.
    /// </summary>
    public static int TimeStartFlameTrap = 30;
    /// <summary>
    /// Seconds between a trap being triggered and its scan starting.
    /// </summary>
    public static float TimeDelayActiveFlameTrap = 1f;
    /// <summary>
    /// Seconds a trap scans for cars before it goes idle.
    /// </summary>
    public static float TimeActiveFlameTrap = 5f;
    /// <summary>
    /// Seconds the flame stays on once it fires.
    /// </summary>
    public static float TimeTriggerFlameTrap = 2f;
    #endregion
}
