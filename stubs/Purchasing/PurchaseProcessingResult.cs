// Stands for Unity IAP's PurchaseProcessingResult (namespace UnityEngine.Purchasing).
// Plain stand-in: only the answer the game gives; the stand-in does not read it.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Whether the game has finished with a paid purchase.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Complete
    }
}
