// Stands for Unity IAP's StandardPurchasingModule (namespace UnityEngine.Purchasing).
// Plain stand-in: the one module; it reaches no store.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The standard stores module.
    /// </summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (_instance == null)
            {
                _instance = new StandardPurchasingModule();
            }

            return _instance;
        }
    }
}
