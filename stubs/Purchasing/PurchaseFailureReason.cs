// Stands for Unity IAP's PurchaseFailureReason (namespace UnityEngine.Purchasing).
// Plain stand-in: the reasons the stand-in gives (PaymentDeclined; ProductUnavailable for an id it
// was not initialised with) and those the game tells apart by name (UserCancelled, Unknown).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Why a purchase failed.
    /// </summary>
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }
}
