// Stands for Unity IAP's IStoreListener (namespace UnityEngine.Purchasing).
// Plain stand-in: the game's side of the store, called by UnityPurchasing and the store controller.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Hears how initialising the store and each purchase end.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
}
