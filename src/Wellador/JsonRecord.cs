using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using RSG;
using SafetyNet;

namespace Wellador
{
    /// <summary>
    /// In-memory store of T records keyed by their JSON id, filled from JSON files in asset
    /// bundles. Each parsed file is kept by file name, so later loads from that file skip the
    /// fetch.
    /// </summary>
    public class JsonRecord<T>
    {
        #region Attributes
        Dictionary<string, T> _dataMap;
        /// <summary>
        /// Caches the already serialized asset files.
        /// </summary>
        Dictionary<string, JSONNode> _cachedJsonAssets;
        #endregion

        #region Getters/Setters
        /// <summary>
        /// Get all loaded records ids
        /// </summary>
        /// <returns></returns>
        public string[] GetLoadedRecordKeys()
        {
            // _dataMap stays null until a load or lookup runs, and again after Dispose, so this
            // and GetRecordsCount need one first.
            string[] ids = new string[_dataMap.Keys.Count];

            int counter = 0;
            foreach (string id in _dataMap.Keys)
            {
                ids[counter] = id;
                counter++;
            }

            return ids;
        }

        /// <summary>
        /// Get how much records of this type are loaded.
        /// </summary>
        /// <returns></returns>
        public int GetRecordsCount()
        {
            return _dataMap.Keys.Count;
        }

        /// <summary>
        /// Returns the record for the given record id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Option<T> GetRecordById(string id)
        {
            // Creating the map here lets later calls work. An empty store answers None.
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
                return Option<T>.None();
            }

            if (!_dataMap.ContainsKey(id)) {
                return Option<T>.None();
            }

            return Option<T>.Some(_dataMap[id]);
        }

        /// <summary>
        /// Returns the records which equals to the given list of ids.
        /// The order of the returned items is undefined and may not correspond to the order in the id list.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public Option<List<T>> GetRecordsByIds(string[] ids)
        {
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
                return Option<List<T>>.None();
            }

            List<T> records = new List<T>();
            // Results follow the order of ids. An id listed twice is returned twice, and unknown
            // ids are skipped.
            foreach (string id in ids)
            {
                foreach (string keyId in _dataMap.Keys)
                {
                    if (id == keyId) {
                        records.Add(_dataMap[id]);
                    }
                }
            }

            // None means no id matched at all. A partial match returns Some with fewer items.
            if (records.Count <= 0) {
                return Option<List<T>>.None();
            }

            return Option<List<T>>.Some(records);
        }

        /// <summary>
        /// Get all loaded records, without any sorting.
        /// </summary>
        /// <returns></returns>
        public Option<List<T>> GetAllRecords()
        {
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
                return Option<List<T>>.None();
            }

            List<T> records = new List<T>();
            foreach (string id in _dataMap.Keys)
            {
                records.Add(_dataMap[id]);
            }

            // An empty store yields None rather than an empty list.
            if (records.Count <= 0) {
                return Option<List<T>>.None();
            }

            return Option<List<T>>.Some(records);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Load all records from the given json file.
        /// If a json record was already read, it's cache is used.
        /// 
        /// In other words, after the file has loaded, all records are in the game.
        /// Be careful with this method, since it loads a lot of data.
        /// </summary>
        /// <returns></returns>
        public IPromise LoadAllRecordsFromFile(string bundleName, string jsonFileName, AssetBundleManager assetManager, bool cacheAssets = true)
        {
            if ( _dataMap == null ) {
                _dataMap = new Dictionary<string, T>();
            }
            if ( _cachedJsonAssets == null ) {
                _cachedJsonAssets = new Dictionary<string, JSONNode>();
            }

            // Collects every top-level key of the file, then drops ids already in _dataMap.
            Func<JSONNode, string[]> GetToLoadIds = (tParsed) => {
                string[] toLoad = new string [tParsed.Count];

                int j = 0;
                foreach (string key in tParsed.Keys)
                {
                    toLoad[j] = key;
                    j++;
                }

                toLoad = RemoveAlreadyCachedIds(toLoad);
                return toLoad;
            };

            Promise promise = new Promise();
            JSONNode parsed = null;

            // If the external file is in cache, use the cache instead.
            if (_cachedJsonAssets.ContainsKey(jsonFileName)) {
                parsed = _cachedJsonAssets[jsonFileName];

                string[] toLoad = GetToLoadIds(parsed);
                if (toLoad.Length > 0) {
                    ParseTextAsset(parsed, toLoad, bundleName, jsonFileName);
                }
                // On the cached path the promise is already resolved when it is returned.
                promise.Resolve();
            }
            else {
                // cacheAssets only reaches FetchAsset. The parsed JSON is cached here either way.
                assetManager.FetchAsset<TextAsset>(bundleName, jsonFileName, cacheAssets, true)
                    .Then((TextAsset textAsset) => {
                        Debug.Log("Successfully fetched the asset " + bundleName + ": " + jsonFileName);
                        parsed = JSON.Parse(textAsset.text);

                        // The cache key is the file name alone; bundleName is not part of it.
                        _cachedJsonAssets[jsonFileName] = parsed;

                        string[] toLoad = GetToLoadIds(parsed);
                        if (toLoad.Length > 0) {
                            ParseTextAsset(parsed, toLoad, bundleName, jsonFileName);
                         }
                         promise.Resolve();
                    })
                    .Catch((Exception exception) => {
                        Debug.LogError("There was an error loading json records from " + bundleName + ": " + jsonFileName + ". Exception: " + exception);
                        // The original exception is passed on, so callers see the fetch failure
                        // itself.
                        promise.Reject(exception);
                    });
            }

            return promise;
        }

        /// <summary>
        /// Loads only the given json record from an external json file.
        /// </summary>
        /// <param name="toLoadId"></param>
        /// <param name="bundleName"></param>
        /// <param name="jsonFileName"></param>
        /// <param name="assetManager"></param>
        /// <param name="cacheAssets"></param>
        /// <returns></returns>
        public Promise LoadRecordFromFile(string toLoadId, string bundleName, string jsonFileName, AssetBundleManager assetManager, bool cacheAssets = true)
        {
            // Internally an array of strings is used, this method only wraps around it.
            string[] ids = new string[] { toLoadId };
            return LoadRecordsFromFile(ids, bundleName, jsonFileName, assetManager, cacheAssets);
        }

        /// <summary>
        /// Load only the given json records from an external json file.
        /// </summary>
        /// <returns></returns>
        public Promise LoadRecordsFromFile(string[] toLoadIds, string bundleName, string jsonFileName, AssetBundleManager assetManager, bool cacheAssets = true)
        {
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
            }
            if (_cachedJsonAssets == null) {
                _cachedJsonAssets = new Dictionary<string, JSONNode>();
            }
            Promise promise = new Promise();

            // Already-loaded ids are dropped first. When none remain, the file is neither fetched
            // nor parsed.
            toLoadIds = RemoveAlreadyCachedIds(toLoadIds);
            // If all records are already loaded
            if ( toLoadIds.Length <= 0 ) {
                promise.Resolve();
                return promise;
            }

            JSONNode parsed = null;

            // If the external file is in cache, use the cache instead.
            if (_cachedJsonAssets.ContainsKey(jsonFileName)) {
                parsed = _cachedJsonAssets[jsonFileName];
                ParseTextAsset(parsed, toLoadIds, bundleName, jsonFileName);
                promise.Resolve();
            }
            else {
                assetManager.FetchAsset<TextAsset>(bundleName, jsonFileName, cacheAssets, true)
                    .Then((TextAsset textAsset) => {
                        parsed = JSON.Parse(textAsset.text);

                        _cachedJsonAssets[jsonFileName] = parsed;
                        
                        // Ids missing from the file are logged and skipped; the promise still
                        // resolves.
                        ParseTextAsset(parsed, toLoadIds, bundleName, jsonFileName);
                        promise.Resolve();
                    })
                    .Catch((Exception exception) => {
                        Debug.LogError("There was an error loading json records from " + bundleName + ": " + jsonFileName + ". Exception: " + exception);
                        promise.Reject(exception);
                    });
            }

            return promise;
        }

        /// <summary>
        /// Returns the ids which are not already loaded.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        string[] RemoveAlreadyCachedIds(string[] ids)
        {
            // Keeps input order and duplicates, which ParseTextAsset then skips.
            List<string> toLoadIds = new List<string>();
            foreach (string id in ids) {
                if (!_dataMap.ContainsKey(id)) {
                    toLoadIds.Add(id);
                }
            }
            return toLoadIds.ToArray();
        }

        private void ParseTextAsset(JSONNode parsed, string[] toLoadIds, string bundleName, string jsonFileName)
        {
            // Create json child record in Game from json File
            foreach (string id in toLoadIds)
            {
                // Skips ids added earlier in this loop, such as a duplicate in toLoadIds, since
                // Dictionary.Add throws on an existing key.
                if (_dataMap.ContainsKey(id)) {
                    continue;
                }

                // In SimpleJSON a missing key compares equal to null.
                JSONNode node = parsed[id];
                if (node == null) {
                    Debug.LogError("Could not load record " + id + " from " + bundleName + ": " + jsonFileName);
                    continue;
                }

                // SerializeJson writes the id into node, a child of the cached parsed file, so the
                // cached tree changes too.
                T record        = JsonUtils.SerializeJson<T>(node, id);

                _dataMap.Add(id, record);
            }
        }

        public void Dispose()
        {
            // Only records are cleared. The parsed-file cache stays, so a later load reparses from
            // it without fetching.
            _dataMap = null;
        }
        #endregion
    }
}
