// Stand-in for UnityEngine.Assertions: a failed assertion is logged as an error (as Unity does), the code goes on.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed. " + message); }
    }
}
