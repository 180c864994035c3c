// Stands for Unity IAP's IExtensionProvider (namespace UnityEngine.Purchasing).
// Plain stand-in: the stand-in has no store-specific extensions, so it has no members.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Store-specific extensions; there are none.
    /// </summary>
    public interface IExtensionProvider
    {
    }
}
