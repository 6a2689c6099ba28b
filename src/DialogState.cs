/// <summary>
/// Dialog lifecycle states; None is the default, then Showing, Shown, Hiding, Hidden.
/// </summary>
public enum DialogState
{
    None,

    Showing,

    Shown,

    Hiding,

    Hidden
}
