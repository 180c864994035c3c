// Stands for Unity IAP's IPurchasingModule (namespace UnityEngine.Purchasing).
// Plain stand-in: a module names no store here, so it has no members.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A module of stores to buy from.
    /// </summary>
    public interface IPurchasingModule
    {
    }
}
