// Stands for Unity IAP's ProductDefinition (namespace UnityEngine.Purchasing).
// Plain stand-in: only the product's id.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// What identifies a product.
    /// </summary>
    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }
}
