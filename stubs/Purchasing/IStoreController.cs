// Stands for Unity IAP's IStoreController (namespace UnityEngine.Purchasing).
// Plain stand-in: the products the store was initialised with, and starting a purchase.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The initialised store, handed to IStoreListener.OnInitialized.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }
}
