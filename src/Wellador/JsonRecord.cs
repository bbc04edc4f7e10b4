/*
 * Holds records of type T read from a JSON file in an asset bundle, keyed by the file's top-level
 * keys. A load fetches the file as a TextAsset through AssetBundleManager.FetchAsset, parses it
 * with SimpleJSON, and keeps the parsed node per file name. ParseTextAsset then turns each wanted
 * id into a T with JsonUtils.SerializeJson and stores it in _dataMap. The getters read only
 * _dataMap, so they return None until a load has completed.
 */
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace Wellador
{
    public class JsonRecord<T>
    {
        /// <summary>
        /// Record id to parsed record. It is null before the first load and again after Dispose.
        /// Every load path and every getter creates it when it is null.
        /// </summary>
        private Dictionary<string, T> _dataMap;
        /// <summary>
        /// Parsed JSON per file name, kept across Dispose. Its key is the file name alone, without
        /// the bundle name.
        /// </summary>
        private Dictionary<string, JSONNode> _cachedJsonAssets;

        public JsonRecord()
        {
        }

        // Returns an array of the record keys that have been loaded
        public string[] GetLoadedRecordKeys()
        {
            // Before any load, or after Dispose, no keys are loaded.
            if (_dataMap == null) {
                return new string[0];
            }

            // Keys are copied in the dictionary's enumeration order, which is not sorted.
            string[] ids = new string[_dataMap.Keys.Count];
            int i = 0;
            foreach (string id in _dataMap.Keys) {
                ids[i] = id;
                i++;
            }

            return ids;
        }

        // Returns the total number of records
        public int GetRecordsCount()
        {
            // None before the first load, and again after Dispose.
            return _dataMap == null ? 0 : _dataMap.Keys.Count;
        }

        // Returns the record with the given id as long as it is loaded
        public SafetyNet.Option<T> GetRecordById(string id)
        {
            // A null map is replaced by an empty one before None is returned, so later calls take
            // the ContainsKey path. Dictionary.ContainsKey throws on a null id.
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
                return SafetyNet.Option<T>.None();
            }

            if (!_dataMap.ContainsKey(id)) {
                return SafetyNet.Option<T>.None();
            }

            return SafetyNet.Option<T>.Some(_dataMap[id]);
        }

        // Returns the record of the passed in ids. Only returns the ones right now that have been cached
        public SafetyNet.Option<List<T>> GetRecordsByIds(string[] ids)
        {
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
                return SafetyNet.Option<List<T>>.None();
            }

            List<T> records = new List<T>();
            // Each requested id is compared with every loaded key. Results follow the order of
            // ids, unknown ids are skipped, and repeated ids repeat records: ids {"a","x","a"}
            // over keys a,b gives [a, a].
            foreach (string id in ids) {
                foreach (string cachedId in _dataMap.Keys) {
                    if (id == cachedId) {
                        records.Add(_dataMap[id]);
                    }
                }
            }

            // None, not an empty list, when no requested id was loaded.
            if (records.Count <= 0) {
                return SafetyNet.Option<List<T>>.None();
            }

            return SafetyNet.Option<List<T>>.Some(records);
        }

        // Returns all records currently loaded. You will need to have called "LoadAllRecordsFromFile"
        // before or call "LoadRecordFromFile" one at a time first
        public SafetyNet.Option<List<T>> GetAllRecords()
        {
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
                return SafetyNet.Option<List<T>>.None();
            }

            List<T> records = new List<T>();
            foreach (string id in _dataMap.Keys) {
                records.Add(_dataMap[id]);
            } 

            // An empty map, for example one created by an earlier getter call, gives None here as
            // well.
            if (records.Count <= 0) {
                return SafetyNet.Option<List<T>>.None();
            }

            return SafetyNet.Option<List<T>>.Some(records);
        }

        // Loads all non-loaded json records from file and persists them at this point
        public IPromise LoadAllRecordsFromFile(
            string bundleName,
            string jsonFileName,
            AssetBundleManager assetManager,
            bool cacheAssets = true
            )
        {
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
            }

            if (_cachedJsonAssets == null) {
                _cachedJsonAssets = new Dictionary<string, JSONNode>();
            }

            // Collects the file's top-level keys and drops those already in _dataMap. For a file
            // with keys a,b,c where a is loaded, this gives {b, c}.
            Func<JSONNode, string[]> GetToLoadIds = (JSONNode tParsed) => {
                string[] ids = new string[tParsed.Count];
                int i = 0;
                foreach (string id in tParsed.Keys) {
                    ids[i] = id;
                    i++;
                }

                ids = RemoveAlreadyCachedIds(ids);

                return ids;
            };

            Promise promise = new Promise();

            JSONNode parsed = null;
            // With a cached parse there is no fetch, and the promise is already resolved when it
            // is returned.
            if (_cachedJsonAssets.ContainsKey(jsonFileName)) {
                parsed = _cachedJsonAssets[jsonFileName];
                string[] toLoadIds = GetToLoadIds(parsed);
                if (toLoadIds.Length > 0) {
                    ParseTextAsset(parsed, toLoadIds, bundleName, jsonFileName);
                }

                promise.Resolve();
            } else {
                // cacheAssets is passed on to AssetBundleManager, which decides whether the
                // TextAsset object itself is cached there. The parsed JSON is cached here in every
                // case.
                assetManager.FetchAsset<TextAsset>(bundleName, jsonFileName, cacheAssets)
                .Then((TextAsset textAsset) => {
                    Debug.Log("Successfully fetched the asset " + bundleName + ": " + jsonFileName);
                    parsed = JSON.Parse(textAsset.text);
                    // Two overlapping loads of the same uncached file both reach this line.
                    _cachedJsonAssets[jsonFileName] = parsed;
                    string[] toLoadIds = GetToLoadIds(parsed);
                    if (toLoadIds.Length > 0) {
                        ParseTextAsset(parsed, toLoadIds, bundleName, jsonFileName);
                    }

                    promise.Resolve();
                })
                .Catch((Exception exception) => {
                    // The rejection wraps the error in a new Exception with this message.
                    // LoadRecordsFromFile passes the original exception through instead.
                    string reject = "There was an error loading json records from " + bundleName + ": " + jsonFileName + ". Exception: " + exception.ToString();
                    Debug.LogError(reject);

                    promise.Reject(new Exception(reject));
                });
            }

            return promise;
        }

        // Loads a single record
        public Promise LoadRecordFromFile(
            string toLoadId,
            string bundleName,
            string jsonFileName,
            AssetBundleManager assetManager,
            bool cacheAssets = true
            )
        {
            // Wraps the single id so it goes through the same filtering and parsing as a batch.
            string[] ids = new string[]{toLoadId};
            return LoadRecordsFromFile(
                ids,
                bundleName,
                jsonFileName,
                assetManager,
                cacheAssets
            );
        }

        // Loads all the records that are defined by toLoadIds
        public Promise LoadRecordsFromFile(
            string[] toLoadIds,
            string bundleName,
            string jsonFileName,
            AssetBundleManager assetManager,
            bool cacheAssets = true
            )
        {
            if (_dataMap == null) {
                _dataMap = new Dictionary<string, T>();
            }

            if (_cachedJsonAssets == null) {
                _cachedJsonAssets = new Dictionary<string, JSONNode>();
            }

            Promise promise = new Promise();
            // Filtering happens before any fetch. If every id is already loaded, the promise
            // resolves at once, even if the file was never fetched.
            toLoadIds = RemoveAlreadyCachedIds(toLoadIds);
            if (toLoadIds.Length <= 0) {
                promise.Resolve();
                return promise;
            }

            JSONNode parsed = null;
            if (_cachedJsonAssets.ContainsKey(jsonFileName)) {
                parsed = _cachedJsonAssets[jsonFileName];
                // Ids that are missing from the file are logged inside ParseTextAsset. The promise
                // still resolves.
                ParseTextAsset(parsed, toLoadIds, bundleName, jsonFileName);

                promise.Resolve();
            } else {
                assetManager.FetchAsset<TextAsset>(bundleName, jsonFileName, cacheAssets)
                .Then((TextAsset textAsset) => {
                    parsed = JSON.Parse(textAsset.text);
                    _cachedJsonAssets[jsonFileName] = parsed;
                    ParseTextAsset(parsed, toLoadIds, bundleName, jsonFileName);

                    promise.Resolve();
                })
                .Catch((Exception exception) => {
                    Debug.LogError("There was an error loading json records from " + bundleName + ": " + jsonFileName + ". Exception: " + exception.ToString());
                    
                    promise.Reject(exception);
                });
            }

            return promise;
        }

        private string[] RemoveAlreadyCachedIds(string[] ids)
        {
            List<string> toLoadIds = new List<string>();
            foreach (string id in ids) {
                // Needs _dataMap to be non-null. Both public load methods create it before calling
                // this.
                if (!_dataMap.ContainsKey(id)) {
                    toLoadIds.Add(id);
                }
            }

            return toLoadIds.ToArray();
        }

        private void ParseTextAsset(JSONNode parsed, string[] toLoadIds, string bundleName, string jsonFileName)
        {
            foreach (string id in toLoadIds) {
                // This is checked again because an overlapping load may have added the id after it
                // was filtered. Without the check, Dictionary.Add would throw on the duplicate
                // key.
                if (_dataMap.ContainsKey(id)) {
                    continue;
                }

                JSONNode toLoad = parsed[id];
                // A missing key makes the node compare equal to null. The record is logged and
                // skipped rather than stored.
                if (toLoad == null) {
                    Debug.LogError("Could not load record " + id + " from " + bundleName + ": " + jsonFileName);
                    continue;
                }
                
                // SerializeJson first writes id into the node's "id" field, so the cached parsed
                // node is changed too. It then deserializes through JsonUtility.
                T record = JsonUtils.SerializeJson<T>(toLoad, id);
                _dataMap.Add(id, record);
            }
        }

        public void Dispose()
        {
            // Only the records are dropped. The parsed files stay in _cachedJsonAssets, so a later
            // load rebuilds records from them without fetching the file again.
            _dataMap = null;
        }
    }
}
