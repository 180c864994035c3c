// Stands for Unity IAP's ProductType (namespace UnityEngine.Purchasing).
// Plain stand-in: only the kind the game sells.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The kind of a product.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }
}
