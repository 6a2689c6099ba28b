/// <summary>
/// Number of threads to use for calculation.
///
/// When using the A* Inspector, you can also set this value to AutomaticLowLoad which will set the number of threads dynamically according to the number of cores on the computer (number of threads = max(cores-1,1)). This is the preffered option since it will ensure that an optimal number of threads are used.
/// </summary>
public enum ThreadCount
{
    /// <summary>
    /// The automatic modes use negative values so they cannot collide with explicit thread counts.
    /// </summary>
    AutomaticLowLoad = -1,

    AutomaticHighLoad = -2,

    //! No multithreading will be used
    None = 0,

    /// <summary>
    /// Values from One onward equal their thread count.
    /// </summary>
    One = 1,

    Two = 2,

    Three = 3,

    Four = 4,

    Five = 5,

    Six = 6,

    Seven = 7,

    Eight = 8,
};
