// Stand-in for GooglePlayTangle and AppleTangle, the key classes Unity IAP's obfuscator generates into a project from
// its store keys. Written here with no key at all: Data() gives an empty array, so nothing can be verified with them
// and the receipt check in Purchaser stays in force.
namespace UnityEngine.Purchasing.Security
{
    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
