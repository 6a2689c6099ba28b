// Stand-in for the namespace RSG, which src names only in a using directive and takes nothing from.
// A namespace can't exist in C# without a type, so it holds this one internal marker type.
namespace RSG
{
    internal static class UsingOnly { }
}
