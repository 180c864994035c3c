// Stands for Unity IAP's GooglePlay (namespace UnityEngine.Purchasing).
// Plain stand-in: only the store's name.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The Google Play store.
    /// </summary>
    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }
}
