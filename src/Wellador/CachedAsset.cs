using UnityEngine;

namespace Wellador
{
    /// <summary>
    /// Pairs a loaded Unity object with the bundle it came from.
    /// </summary>
    class CachedAsset
    {
        /// <summary>
        /// The name of the asset bundle.
        /// </summary>
        public string assetBundleName;

        /// <summary>
        /// The id of the currently cached asset.
        /// </summary>
        public string assetId;

        /// <summary>
        /// The UnityEngine.Object cached by this CachedAsset.
        /// </summary>
        public Object cachedObject;

        /// <summary>
        /// Init a new CachedAsset.
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="cachedObject"></param>
        public CachedAsset(string assetBundleName, Object cachedObject)
        {
            this.assetBundleName = assetBundleName;
            this.cachedObject   = cachedObject;
            // cachedObject must not be null. Its name becomes the id and is fixed here, even if
            // the object is renamed later.
            this.assetId        = cachedObject.name;
        }
    }
}
