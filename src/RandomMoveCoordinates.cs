/// <summary>
/// Random move on coordinates.
/// </summary>
public enum RandomMoveCoordinates
{
    /// <summary>
    /// None.
    /// </summary>
    None,

    /// <summary>
    /// Move on the x and y coordinates.
    /// </summary>
    XY,

    /// <summary>
    /// Move on the x and z coordinates.
    /// </summary>
    XZ,

    /// <summary>
    /// Move on the y and z coordinates.
    /// </summary>
    YZ,

    /// <summary>
    /// Move on the x, y, z coordinates.
    /// </summary>
    XYZ
}
