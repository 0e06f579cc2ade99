// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): it holds no keys and refuses every receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, byte[] unityChannelPublicKey, string appBundleId)
        {
        }

        /// <summary>No receipt can be verified here, so every receipt is refused.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("Receipt refused: no store key to verify it against.");
        }
    }

    /// <summary>The project's generated Google Play key holder; no key is held.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>The project's generated Apple root certificate holder; no certificate is held.</summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>The project's generated Unity Channel key holder; no key is held.</summary>
    public static class UnityChannelTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
