// Stands for Unity IAP's Product (namespace UnityEngine.Purchasing).
// Plain stand-in: a product's definition (its id) and no metadata, as no store reports prices.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A product that can be bought.
    /// </summary>
    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition(id);
        }

        public ProductDefinition definition { get; }

        /// <summary>
        /// Always null: no store reports a price here.
        /// </summary>
        public ProductMetadata metadata
        {
            get { return null; }
        }
    }
}
