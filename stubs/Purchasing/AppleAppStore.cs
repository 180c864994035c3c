// Stands for Unity IAP's AppleAppStore (namespace UnityEngine.Purchasing).
// Plain stand-in: only the store's name.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Apple's App Store.
    /// </summary>
    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }
}
