// Stands for Unity IAP's IDs (namespace UnityEngine.Purchasing).
// Plain stand-in: the pairs of a product's id in each store, filled by a collection initializer
// { { id, storeName }, ... }. The stand-in reaches no store, so nothing reads them.

using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A product's id in each store, by store name.
    /// </summary>
    public class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> _idsByStore = new Dictionary<string, string>();

        public void Add(string id, string storeName)
        {
            _idsByStore[storeName] = id;
        }

        /// <summary>
        /// Goes through the pairs of store name and id. A collection initializer needs it.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _idsByStore.GetEnumerator();
        }
    }
}
