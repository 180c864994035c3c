// Part of the Unity IAP stand-in (namespace UnityEngine.Purchasing); not a Unity IAP type.
// Plain stand-in: the IExtensionProvider handed to IStoreListener.OnInitialized; it has nothing.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// No store extensions.
    /// </summary>
    internal class ExtensionProvider : IExtensionProvider
    {
    }
}
