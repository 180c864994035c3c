// Stands for Unity IAP's ProductMetadata (namespace UnityEngine.Purchasing), the price and
// currency a store reports for a product.
// Plain stand-in: no store reports prices here, so the stand-in never makes one (Product.metadata
// is null, and the game shows the prices of its own records).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A product's price as a store reports it.
    /// </summary>
    public class ProductMetadata
    {
        private ProductMetadata()
        {
        }

        public string isoCurrencyCode { get; }

        public decimal localizedPrice { get; }
    }
}
