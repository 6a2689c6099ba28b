/** Determines how the heuristic cost is calculated.
 */

public enum Heuristic
{
    /// <summary>
    /// Heuristic choices. None gives no heuristic estimate.
    /// </summary>
    Manhattan,

    DiagonalManhattan,

    Euclidean,

    None
}
