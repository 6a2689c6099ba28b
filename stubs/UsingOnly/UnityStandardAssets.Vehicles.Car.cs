// Stand-in for the namespace UnityStandardAssets.Vehicles.Car, which src names only in a using directive and takes nothing from.
// A namespace can't exist in C# without a type, so it holds this one internal marker type.
namespace UnityStandardAssets.Vehicles.Car
{
    internal static class UsingOnly { }
}
