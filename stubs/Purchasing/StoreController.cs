// Part of the Unity IAP stand-in (namespace UnityEngine.Purchasing); not a Unity IAP type.
// Plain stand-in: the IStoreController handed to IStoreListener.OnInitialized. No purchase is
// paid: InitiatePurchase answers the listener's OnPurchaseFailed with PaymentDeclined, unless a
// test has set UnityPurchasing.payForTesting.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store the listener was initialised with.
    /// </summary>
    internal class StoreController : IStoreController
    {
        private readonly IStoreListener _listener;
        private readonly ProductCollection _products;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            _products = products;
        }

        public ProductCollection products
        {
            get { return _products; }
        }

        /// <summary>
        /// Answers at once. An id the store was not initialised with fails as ProductUnavailable;
        /// any other purchase fails as PaymentDeclined, or is paid if a test has set
        /// UnityPurchasing.payForTesting.
        /// </summary>
        public void InitiatePurchase(string productId)
        {
            var product = _products.WithID(productId);
            if (product == null)
            {
                _listener.OnPurchaseFailed(new Product(productId), PurchaseFailureReason.ProductUnavailable);
                return;
            }

            if (UnityPurchasing.payForTesting)
            {
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
                return;
            }

            _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
