// Stand-in for Unity IAP's local receipt validation (UnityEngine.Purchasing.Security): CrossPlatformValidator holds no
// way to check a store's signature, so it refuses every receipt (InvalidReceiptDataException for an empty one,
// otherwise IAPSecurityException); no receipt ever passes.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public class InvalidReceiptDataException : IAPSecurityException
    {
        public InvalidReceiptDataException() : base("The receipt holds no data") { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt)) throw new InvalidReceiptDataException();
            throw new IAPSecurityException("The receipt's signature cannot be verified");
        }
    }
}
