// Stand-in for the A* Pathfinding Project types that the A* delegates and enums left in src name (Path, GraphNode,
// NavGraph, Progress, the global AstarPath component). No path search runs: nothing in the code asks for one.
using UnityEngine;

namespace Pathfinding
{
    public class Path { }
    public class GraphNode { }
    public class NavGraph { }
    public struct Progress { }
}

public class AstarPath : MonoBehaviour { }
