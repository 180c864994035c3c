// Stands for Unity IAP's InitializationFailureReason (namespace UnityEngine.Purchasing).
// Plain stand-in: initialising never fails here, so it has no members.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Why initialising the store failed.
    /// </summary>
    public enum InitializationFailureReason
    {
    }
}
