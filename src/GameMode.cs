/// <summary>
/// None is -1. Practice is 10, leaving a gap after CaptureThePoint.
/// </summary>
public enum GameMode
{
    None = -1,

    SoloDeathMatch = 0,

    TeamDeathMatch = 1,

    CaptureThePoint = 2,

    Practice = 10,

    TUTORIAL = 11,

    // Other names of the free-for-all mode.
    DeathMatch = SoloDeathMatch, NormalDeathMatch = SoloDeathMatch, SingleArena = SoloDeathMatch
};
