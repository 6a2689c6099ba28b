/// <summary>
/// Path logging levels, from None (0) through OnlyErrors (4).
/// </summary>
public enum PathLog
{
    None = 0,

    Normal = 1,

    Heavy = 2,

    InGame = 3,

    OnlyErrors = 4
}
