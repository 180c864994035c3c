// Unity stand-in: Resources.Load reads StreamingAssets/Resources/<path> as bundles are read.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            string full = Path.Combine(Application.streamingAssetsPath, "Resources", path);
            return AssetBundle.LoadFile(AssetBundle.AssetFile(Path.GetDirectoryName(full), Path.GetFileName(full)), systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }
    }
}
