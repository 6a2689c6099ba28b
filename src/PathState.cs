/// <summary>
/// Path stages in numeric order, from Created (0) to Returned (4).
/// </summary>
public enum PathState
{
    Created = 0,

    PathQueue = 1,

    Processing = 2,

    ReturnQueue = 3,

    Returned = 4
}
