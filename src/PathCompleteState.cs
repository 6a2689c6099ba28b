/// <summary>
/// Path result states; NotCalculated is the default 0, followed by Error, Complete and Partial.
/// </summary>
public enum PathCompleteState
{
    NotCalculated = 0,

    Error = 1,

    Complete = 2,

    Partial = 3
}
