/// <summary>
/// Chooses the thread used for graph updates.
/// </summary>
public enum GraphUpdateThreading
{
    /// <summary>Graph updates are done in the Unity thread</summary>
    UnityThread,

    /// <summary>Graph updates are done in a thread</summary>
    SeparateThread,

    /// <summary>
    /// Updates run on a separate thread, with initialization on the Unity thread.
    /// </summary>
    SeparateAndUnityInit
}
