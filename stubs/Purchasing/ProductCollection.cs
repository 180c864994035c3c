// Stands for Unity IAP's ProductCollection (namespace UnityEngine.Purchasing).
// Plain stand-in: the products the store was initialised with, found by id.

using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store's products.
    /// </summary>
    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        /// <summary>
        /// The product with that id, or null if the store has none.
        /// </summary>
        public Product WithID(string id)
        {
            foreach (var product in _products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }

            return null;
        }
    }
}
