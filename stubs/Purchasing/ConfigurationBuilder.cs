// Stands for Unity IAP's ConfigurationBuilder (namespace UnityEngine.Purchasing).
// Plain stand-in: keeps the ids of the products added, in order; their type and store ids are
// not kept.

using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The products to initialise the store with.
    /// </summary>
    public class ConfigurationBuilder
    {
        private readonly List<string> _productIds = new List<string>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The ids of the products added, in order.
        /// </summary>
        internal List<string> productIds
        {
            get { return _productIds; }
        }

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            _productIds.Add(id);
            return this;
        }
    }
}
