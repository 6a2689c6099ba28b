/// <summary>
/// Eight directions, four straight and then four diagonal; Up is the default.
/// </summary>
public enum bl_Guidance
{
    Up,
    Down,
    Left,
    Right,
    LeftUp,
    RightUp,
    LeftDown,
    RightDown
}
