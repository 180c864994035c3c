// Unity stand-in: an asset bundle is the folder StreamingAssets/<bundle>/, one file an asset,
// named by the file name without its extension: .json and .txt are TextAssets, .png Sprites,
// .wav AudioClips, .asset the asset type asked for (skeleton data, fonts). Requests finish at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly string _folder;
        readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        AssetBundle(string folder)
        {
            _folder = folder;
            name = Path.GetFileName(folder);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            if (Directory.Exists(path)) {
                request.assetBundle = new AssetBundle(path);
            }
            request.Complete();
            return request;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object
        {
            var request = new AssetBundleRequest();
            if (!_loaded.TryGetValue(assetName, out Object asset) || asset == null) {
                asset = LoadFile(AssetFile(_folder, assetName), typeof(T));
                if (asset != null) {
                    _loaded[assetName] = asset;
                }
            }
            request.asset = asset as T;
            request.Complete();
            return request;
        }

        public bool Contains(string assetName)
        {
            return AssetFile(_folder, assetName) != null;
        }

        public string[] GetAllAssetNames()
        {
            // Unity gives full lowercase asset paths; this gives only lowercase file names with
            // extensions.
            return Directory.GetFiles(_folder).Select(f => Path.GetFileName(f).ToLowerInvariant()).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) {
                foreach (Object asset in _loaded.Values) {
                    asset.destroyed = true;
                }
            }
            _loaded.Clear();
        }

        internal static string AssetFile(string folder, string assetName)
        {
            if (!Directory.Exists(folder)) {
                return null;
            }
            return Directory.GetFiles(folder)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), assetName, StringComparison.OrdinalIgnoreCase));
        }

        internal static Object LoadFile(string file, Type type)
        {
            if (file == null) {
                return null;
            }
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant()) {
                case ".json":
                case ".txt":
                    asset = new TextAsset(File.ReadAllText(file));
                    break;
                case ".png":
                    asset = new Sprite();
                    break;
                case ".wav":
                    asset = new AudioClip();
                    break;
                default:
                    asset = type.IsAbstract || type == typeof(Object) ? null : (Object)Activator.CreateInstance(type, true);
                    break;
            }
            if (asset == null || !type.IsInstanceOfType(asset)) {
                return null;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }
}
