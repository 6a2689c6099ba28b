// Stand-in for the namespace Pathfinding.Ionic.Zip, which src names only in a using directive and takes nothing from.
// A namespace can't exist in C# without a type, so it holds this one internal marker type.
namespace Pathfinding.Ionic.Zip
{
    internal static class UsingOnly { }
}
