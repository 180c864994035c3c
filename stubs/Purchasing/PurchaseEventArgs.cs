// Stands for Unity IAP's PurchaseEventArgs (namespace UnityEngine.Purchasing).
// Plain stand-in: only the product bought.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A paid purchase, handed to IStoreListener.ProcessPurchase.
    /// </summary>
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }
}
