using UnityEngine;

/// <summary>
/// Custom analytics events: an event name, one parameter name and its value. No analytics service
/// is wired in, so each event only goes to the log, one line per event.
/// </summary>
public static class OverloadAnalytics
{
    public enum Event
    {
        START_GAME,
        IN_GAME,
        END_GAME,
        UPGRADE,
        UNLOCK_SKIN,
        PLAYER_SKILL,
        OPEN_CUBE,
        BUY_CUBE,
        BREAK_CHIP
    }

    /// <summary>
    /// Parameter names, one enum per event; callers pass them as strings.
    /// </summary>
    public static class Param
    {
        public enum StartGame { PLAY_MODE, GAME_MODE, VEHICLE, SKIN, SUPPORT_SKILL }
        public enum EndGame { WIN, LOSE, DRAW, TIME, BEST_KILL }
        public enum InGame { KILL, DEATH, ASSIST, KDA }
        public enum OpenCube { SCRAP_GAINED }
        public enum BuyCube { TYPE }
        public enum BreakChip { CHIP_ID }
        public enum Upgrade { CHIP_ID }
        public enum PlayerSkill { MASTER_SKILL }
        public enum SKIN_UNLOCKED { SKIN_ID }
    }

    public static void AddCustomEvent(string eventName, string paramName, object value)
    {
        Debug.Log(string.Format("[Analytics] {0} {1}={2}", eventName, paramName, value));
    }
}
