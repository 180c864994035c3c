/*
 * Loads asset bundles from StreamingAssets into a shared list and fetches assets from them as RSG
 * promises. Fetched objects are cached by bundle name and asset id. A fetch rejects while the list
 * is empty, so LoadAssetBundle must finish first. FetchAsset checks the cache for each candidate
 * bundle in order, then loads from the first bundle that contains the asset, and FetchAssets runs
 * one FetchAsset per name in parallel. Unloading with all objects also purges that bundle's cache
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using RSG;
using System.IO;

namespace Wellador {
	public class AssetBundleManager : MonoBehaviour {
		/// <summary>
		/// Bundles are appended by AddAssetBundle, which skips a name already present, so names
		/// stay unique when the list is filled only through LoadAssetBundle.
		/// </summary>
		public List<AssetBundle> loadedAssetBundles;

		/// <summary>
		/// Created lazily on first fetch or add. Lookups are linear and match the bundle name
		/// exactly but the asset id without regard to case.
		/// </summary>
		private List<CachedAsset> _cachedAssets;

		public List<string> cachedAssetList {
			get {
				List<string> cachedAssets = new List<string>();
				if (_cachedAssets != null) {
					foreach (var asset in _cachedAssets) {
						cachedAssets.Add(asset.assetId);
					}
				}
				return cachedAssets;
			}
		}

		public IPromise<T> FetchAsset<T>(string assetBundleName, string assetName, bool cacheAssets = true, bool errorOnNotFound = true) where T : UnityEngine.Object {
			return FetchAsset<T>( new string[] { assetBundleName }, assetName, cacheAssets, errorOnNotFound);
		}
		
		//attempts to fetch the asset based on the bundle names
		public IPromise<T> FetchAsset<T>(string[] assetBundleNames, string assetName, bool cacheAssets = true, bool errorOnNotFound = true) where T : UnityEngine.Object {
			var promise = new Promise<T>();
			if (assetName == string.Empty) {
				Debug.LogError("Received assetName as null!");
				promise.Reject(new Exception("AssetName should never be null!"));
				return promise;
			}
			
			if (_cachedAssets == null) {
				_cachedAssets = new List<CachedAsset>();
			}

			// Checked before the cache, so even a cached asset is unreachable once every bundle
			// has left the list.
			if (loadedAssetBundles == null || loadedAssetBundles.Count <= 0) {
				promise.Reject(new NullReferenceException());
				return promise;
			}

			string assetBundleToLoadFrom = null;
			// For names ["ui", "shared"], a cached copy in "ui" resolves at once. Otherwise, if
			// "ui" holds the asset it is chosen and "shared" is never checked, even when "shared"
			// has the asset cached.
			foreach (var assetBundleName in assetBundleNames) {
				//do we even have it in the cache to reuse it?
				var cachedAsset = GetFromCache(assetBundleName, assetName);
				if (cachedAsset != null) {
					// A cache hit resolves synchronously, before this method returns, whereas a
					// load resolves later in the completion callback.
					promise.Resolve(cachedAsset.cachedObject as T);
					UberDebug.LogChannel("cache", "Cache HIT for " + assetName);
					return promise;
				}

				if (HasAssetInBundle(assetBundleName, assetName)) {
					assetBundleToLoadFrom = assetBundleName;
					break;
				}
			}

			if (assetBundleToLoadFrom == null) {
				var exceptionMessage = string.Format("Asset {0} is not found in assetBundle", assetName);
				promise.Reject(new Exception(exceptionMessage));
				return promise;
			}
			
			//find our AB
			GetAssetBundle(loadedAssetBundles, assetBundleToLoadFrom).Match(assetBundle => {
				var assetBundleRequest = assetBundle.LoadAssetAsync<T>(assetName);
				assetBundleRequest.completed += asyncOperation => {
					var request = (AssetBundleRequest)asyncOperation;
					if (request == null || request.asset == null) {
						Debug.LogError("Was NOT able to fetch asset: " + assetName + " from " + assetBundleToLoadFrom);
						// With errorOnNotFound false, callers receive a null asset instead of a
						// rejection.
						if (errorOnNotFound) {
							promise.Reject(new NullReferenceException());
						}
						else {
							promise.Resolve((T)null);
						}
					}
					else {
						Debug.Log("Was able to fetch asset: " + assetName);
						//Add to cache so we don't need to reload it again...
						if (cacheAssets) {
							// Checked again because two fetches for the same asset can both miss
							// the cache and both finish loading; the second then skips adding a
							// duplicate entry.
							if (GetFromCache(assetBundle.name, assetName) == null) {
								UberDebug.LogChannel("cache", "Cache MISS for " + assetName + " in " + assetBundleToLoadFrom);
								AddToCache(assetBundle.name, request.asset);
								Debug.Log("Added " + assetName + " to the cache");
							}
						}
						promise.Resolve(request.asset as T);
					}
				};
				
			}, () => {
				Debug.LogError("AssetBundle is null for " + assetBundleToLoadFrom + ". Are you sure it was loaded prior?");
			});

			return promise;
		}
		
		public IPromise<T[]> FetchAssets<T>(string assetBundleName, string[] assetNames, bool cacheAssets = true, bool errorOnNotFound = true) where T : UnityEngine.Object {
			return FetchAssets<T>(new string[] { assetBundleName }, assetNames, cacheAssets, errorOnNotFound);
		}
		
		//Fetches a list of assets based on the bundle names
		public IPromise<T[]> FetchAssets<T>(string[] assetBundleNames, string[] assetNames, bool cacheAssets = true, bool errorOnNotFound = true) where T : UnityEngine.Object {
			var promise = new Promise<T[]>();
			if (loadedAssetBundles == null || loadedAssetBundles.Count <= 0) {
				promise.Reject(new NullReferenceException());
				return promise;
			}

			//Parallel fetching of the assets action
			List<IPromise<T>> promises = new List<IPromise<T>>();
			for (int i = 0; i < assetNames.Length; i++) {
				string assetName = assetNames[i];
				string assetBundleName = null;
				foreach (var bundleName in assetBundleNames) {
					// Every bundle name up to the one holding the asset must already be loaded, or
					// the whole call rejects, even if fetches for earlier names have already
					// begun.
					if (!HasLoadedAssetBundle(bundleName)) {
						promise.Reject(new Exception("Asset bundle " + bundleName + " not loaded yet."));
						return promise;
					}

					if (HasAssetInBundle(bundleName, assetName)) {
						assetBundleName = bundleName;
						break;
					}
				}
				
				// An asset found in no bundle is skipped with a warning, so the result can be
				// shorter than assetNames and its indices need not line up. For example, names [a,
				// b, c] with b missing resolve to [a, c].
				if (assetBundleName != null) {
					var assetPromise = FetchAsset<T>(assetBundleName, assetName, cacheAssets, errorOnNotFound);
					if (assetPromise != null) {
						promises.Add(assetPromise);	
					}
				}
				else {
					var warningMessage = string.Format("Asset {0} is not found in {1}", assetName, assetBundleName);
					Debug.LogWarning(warningMessage);
					continue;
				}
			}
	
			// The results keep the order of the started fetches. If any fetch rejects, the whole
			// call rejects with a NullReferenceException and the original error is only logged.
			Promise<T>.All(promises.ToArray()).Then((assets) => {
				if (UnityEngine.Debug.isDebugBuild) {
					Debug.Log(">> Done loading assets! Count is: " + assets.Count());
					foreach (var asset in assets.ToArray()) {
						if (asset == null) {
							continue;
						}
						Debug.Log("Loaded asset: " + asset.name);
					}
				}
				promise.Resolve(assets.ToArray());
			}).Catch((exception) => {
				Debug.LogError("Erorr in fetching assets: " + exception);
				promise.Reject(new NullReferenceException());
			});
			return promise;
		}

		public IPromise<AssetBundle> LoadAssetBundle(string assetBundleToLoad) {
			Debug.Log("Loading asset bundle: " + assetBundleToLoad);
			var promise = new Promise<AssetBundle>();
			// Reads the file of that name from StreamingAssets. Later lookups compare against the
			// loaded bundle's own name.
			var request = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, assetBundleToLoad));
			request.completed += asyncOperation => {
				var assetBundleCreateRequest = (AssetBundleCreateRequest)asyncOperation;
				if (assetBundleCreateRequest == null || assetBundleCreateRequest.assetBundle == null) {
					Debug.LogError("Asset bundle promise rejecting");
					promise.Reject(new Exception(assetBundleToLoad + " could not be loaded! Are you sure this bundle exists?"));
				}
				else {
					Debug.Log("Asset bundle promise resolving " + assetBundleToLoad);
					AddAssetBundle(assetBundleCreateRequest.assetBundle);
					promise.Resolve(assetBundleCreateRequest.assetBundle);
				}
			};
			return promise;
		}

		public void UnloadAssetBundle(string assetBundleToUnload, bool unloadAllObjects) {
			// A bundle name not in the list is ignored without logging.
			GetAssetBundle(loadedAssetBundles, assetBundleToUnload).MatchSome(assetBundle => {
				// Asset paths such as "assets/ui/logo.png" are cut to "logo" to match cache ids.
				// With unloadAllObjects false the cache is left as is, because the loaded objects
				// stay alive.
				if (unloadAllObjects) {
					var allAssetNames = assetBundle.GetAllAssetNames();
					foreach (var assetName in allAssetNames) {
						var assetNameSplit = assetName.Split('/');
						var nameWithExt = assetNameSplit[assetNameSplit.Length - 1];
						var nameWithoutExt = Path.GetFileNameWithoutExtension(nameWithExt);
						//AND remove from cached as well if exists
						var assetToUnloadFromCache = GetFromCache(assetBundle.name, nameWithoutExt);
						if (assetToUnloadFromCache != null) {
							_cachedAssets.Remove(assetToUnloadFromCache);
						}
					}
				}
				loadedAssetBundles.Remove(assetBundle);
				assetBundle.Unload(unloadAllObjects);
			});
		}

		public bool HasLoadedAssetBundle(string assetBundleName) {
			if (loadedAssetBundles == null || loadedAssetBundles.Count <= 0) {
				return false;
			}

			foreach (var assetBundle in loadedAssetBundles) {
				if (assetBundle.name == assetBundleName) {
					return true;
				}
			}

			return false;
		}

		public bool HasAssetInBundle(string assetBundleName, string assetName) {
			if (loadedAssetBundles == null) {
				return false;
			}

			var isInBundle = false;
			GetAssetBundle(loadedAssetBundles, assetBundleName).Match(assetBundle => {
				if (assetBundle.Contains(assetName)) {
					isInBundle = true;
				}
			}, () => {
				Debug.LogError("Asset name " + assetName + " is not in bundle " + assetBundleName);
			});
			return isInBundle;
		}

		private void AddToCache(string bundleName, UnityEngine.Object objectToCache) {
			if (_cachedAssets == null) {
				_cachedAssets = new List<CachedAsset>();
			}
			
			if (objectToCache.name == "ebi_tempura") {
				Debug.Log("here");
			}
			
			_cachedAssets.Add(new CachedAsset(bundleName, objectToCache));
		}

		private CachedAsset GetFromCache(string bundleName, string assetId) {
			if (_cachedAssets == null) {
				return null;
			}

			foreach (var asset in _cachedAssets) {
				// The first match wins. Case-insensitive matching lets the lowercase, path-derived
				// names from UnloadAssetBundle find their entries.
				if (asset.assetBundleName == bundleName && string.Equals(asset.assetId, assetId, StringComparison.OrdinalIgnoreCase)) {
					return asset;
				}
			}
			return null;
		}

		private void AddAssetBundle(AssetBundle assetBundle) {
			if (assetBundle == null) {
				Debug.LogError("Cannot load the loaded asset bundle");
				return;
			}
			
			if (loadedAssetBundles == null) {
				loadedAssetBundles = new List<AssetBundle>();
			}

			// A second bundle with the same name is dropped with a warning, and the first entry
			// stays in place.
			if (HasLoadedAssetBundle(assetBundle.name)) {
				Debug.LogWarning("Has already loaded the asset bundle " + assetBundle.name);
				return;
			}
			
			loadedAssetBundles.Add(assetBundle);
		}

		/// <summary>
		/// Searches the list passed in, not the field, and returns None for a null list or when no
		/// name matches.
		/// </summary>
		private SafetyNet.Option<AssetBundle> GetAssetBundle(List<AssetBundle> loadedAssetBundles, string assetBundleName) {
			if (loadedAssetBundles == null) {
				return SafetyNet.Option<AssetBundle>.None();
			}
			
			foreach (var assetBundle in loadedAssetBundles) {
				if (assetBundle.name == assetBundleName) {
					return SafetyNet.Option<AssetBundle>.Some(assetBundle);
				}
			}

			return SafetyNet.Option<AssetBundle>.None();
		}
	}
}
