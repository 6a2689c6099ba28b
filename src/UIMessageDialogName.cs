/// <summary>
/// Message dialog kinds; None is 0 and the rest run from 1 to 7.
/// </summary>
public enum UIMessageDialogName
{
    None = 0,

    General = 1,

    Credit = 2,

    GameVersion = 3,

    ConfirmDialog = 4,

    Infomation = 5,

    Warning = 6,

    Error =7,
}
