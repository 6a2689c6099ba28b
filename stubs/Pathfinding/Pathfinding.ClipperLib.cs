// Stand-in for the namespace Pathfinding.ClipperLib, which src names only in a using directive and takes nothing from.
// A namespace can't exist in C# without a type, so it holds this one internal marker type.
namespace Pathfinding.ClipperLib
{
    internal static class UsingOnly { }
}
