// Stands for Unity IAP's UnityPurchasing (namespace UnityEngine.Purchasing).
// Plain stand-in: Initialize answers at once with a store holding exactly the products added to
// the builder (no prices). No purchase is paid (see StoreController) unless a test sets
// payForTesting.

using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialises the store.
    /// </summary>
    public static class UnityPurchasing
    {
        /// <summary>
        /// When true, InitiatePurchase pays for a product the store holds instead of declining it.
        /// Only a test's own call may set this; nothing in the game or host sets it, and no key,
        /// setting or environment variable turns it on.
        /// </summary>
        public static bool payForTesting;

        /// <summary>
        /// Calls listener.OnInitialized before it returns, with a store of the builder's products.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var productId in builder.productIds)
            {
                products.Add(new Product(productId));
            }

            var controller = new StoreController(listener, new ProductCollection(products));
            listener.OnInitialized(controller, new ExtensionProvider());
        }
    }
}
