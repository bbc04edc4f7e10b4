using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SimpleJSON;
using System.IO;
using SafetyNet;
using RSG;

namespace Wellador
{
	/// <summary>
	/// Cache entry keyed by bundle name plus the object's name. Lookups compare against the
	/// requested asset name, case aside, as the bundle itself does.
	/// </summary>
	class CachedAsset
	{
		public string assetBundle;
		public string assetId;
		public Object cachedObject;

		public CachedAsset(string assetBundle, Object cachedObject)
		{
			this.assetBundle = assetBundle;
			this.cachedObject = cachedObject;

			this.assetId = cachedObject.name;
		}
	}

	public class AssetBundleManager : MonoBehaviour
	{
        public List<AssetBundle> loadedAssetBundles;

		private List<CachedAsset> _cachedAssets;

        public List<string> cachedAssetList {
            get {
                List<string> assetList = new List<string>();
                if (_cachedAssets != null) {
                    foreach (CachedAsset asset in _cachedAssets) {
                        assetList.Add(asset.assetId);
                    }
                }

                return assetList;
            }
        }

        public void UnloadAllAssetBundles()
        {
            // Passing true also destroys every object loaded from the bundles, so their
            // entries go from loadedAssetBundles and _cachedAssets too.
            AssetBundle.UnloadAllAssetBundles(true);
            loadedAssetBundles = new List<AssetBundle>();
            _cachedAssets = new List<CachedAsset>();
        }

        //Loads an asset from an assetbundle. Stores all fetched objects in a cache, so we don't need to reload
        //anything. Always async and returns a promise.
        public IPromise<T> FetchAsset<T>(string assetBundleName, string assetName, bool cacheAssets=false, bool errorOnNotFound=true) where T : Object
        {
            string[] assetBundleNames = new string[]{assetBundleName};
            return FetchAsset<T>(assetBundleNames, assetName, cacheAssets, errorOnNotFound);
        }

        //Loads an asset from asset bundles. Stores all fetched objects in a cache, so we don't need to reload
        //anything. Always async and returns a promise. This will iterate over the asset bundle names until it
        //finds the first occurance of assetName. Make sure if you are choosing this route that your asset bundle
        //names do not have the same asset names.
        public IPromise<T> FetchAsset<T>(string[] assetBundleNames, string assetName, bool cacheAssets, bool errorOnNotFound=true) where T : Object
        {
            DebugOverlay.Log("AssetBundleManager: Fetching the asset for " + assetName, true, 2);
            string errorString = string.Empty;
            Promise<T> promise = new Promise<T>();

            // Only the empty string is caught here; a null assetName is not rejected at this
            // point.
            if (assetName == string.Empty) {
                DebugOverlay.LogError("AssetBundleManager: Received assetName as null!", true);
                promise.Reject(new System.Exception("AssetName should never be null!"));
                return promise;
            }

            if (_cachedAssets == null) {
                _cachedAssets = new List<CachedAsset>();
            }

            if (loadedAssetBundles == null || loadedAssetBundles.Count <= 0) {
                errorString = "AssetBundleManager: loadedAssetBundles is null or is empty.";
                DebugOverlay.LogError(errorString, true);
                promise.Reject(new System.NullReferenceException(errorString));
                return promise;
            }

            string assetBundleToLoadFrom = null;
            // Bundles are searched in the given order. A cache hit in an earlier bundle wins even
            // when a later bundle also holds the name.
            foreach (string assetBundleName in assetBundleNames) {
                CachedAsset maybeCachedObject = GetFromCache(assetBundleName, assetName);
                if (maybeCachedObject != null) {
                    promise.Resolve(maybeCachedObject.cachedObject as T);
                    DebugOverlay.Log("AssetBundleManager: Cache HIT for " + assetName, true, 2);
                    return promise;
                }

                // HasAssetInBundle logs an error for every bundle named here that is not loaded,
                // even when a later bundle holds the asset.
                if (HasAssetInBundle(assetBundleName, assetName)) {
                    assetBundleToLoadFrom = assetBundleName;
                    break;
                }
            }

            if (assetBundleToLoadFrom == null) {
                string toReject = "AssetBundleManager: Asset " + assetName + " is not found in assetBundle";
                DebugOverlay.LogError(toReject, true);
                promise.Reject(new System.Exception(toReject));
                return promise;
            }

            DebugOverlay.Log("AssetBundleManager: Getting asset bundle " + assetBundleToLoadFrom, true, 2);

            Option<AssetBundle> maybeAssetBundle = GetAssetBundle(loadedAssetBundles, assetBundleToLoadFrom, silenceLoggers:true);
            maybeAssetBundle.Match(
            (AssetBundle assetBundle) => {
                DebugOverlay.Log("AssetBundleManager: Attempting to async load asset " + assetName, true, 2);

                AssetBundleRequest assetBundleToLoad = assetBundle.LoadAssetAsync<T>(assetName);
                // The promise settles only inside Unity's completed callback, so a fresh load
                // always resolves on a later frame, while a cache hit resolves before this method
                // returns.
                assetBundleToLoad.completed += (AsyncOperation asyncOperation) => {
                    AssetBundleRequest result = asyncOperation as AssetBundleRequest;
                    if (result == null || result.asset == null) {
                        errorString = "AssetBundleManager: Was NOT able to fetch asset: " + assetName + " from " + assetBundleToLoadFrom;
                        DebugOverlay.LogError(errorString, true);
                        if (errorOnNotFound) {
                            promise.Reject(new System.NullReferenceException(errorString));
                        } else {
                            // With errorOnNotFound false, a missing asset resolves as null.
                            // Callers must allow for null results, and FetchAssets passes those
                            // nulls on.
                            promise.Resolve(null);
                        }
                        
                        return;
                    }

                    DebugOverlay.Log("AssetBundleManager: Was able to fetch asset: " + assetName, true, 2);

                    if (cacheAssets) {
                        // The cache check runs again because another fetch of the same asset may
                        // have completed and cached it after this request started.
                        CachedAsset cachedAsset = GetFromCache(assetBundle.name, assetName);
                        if (cachedAsset == null) {
                            DebugOverlay.Log("AssetBundleManager: Cache MISS for " + assetName + " in " + assetBundleToLoadFrom, true, 2);
                            AddToCache(assetBundle.name, result.asset);
                            DebugOverlay.Log("AssetBundleManager: Added " + assetName + " to the cache", true, 2);
                        }
                    }

                    promise.Resolve(result.asset as T);

                    return;
                };
            },
            () => {
                DebugOverlay.LogError("AssetBundleManager: AssetBundle is null for " + assetBundleToLoadFrom + ". Are you sure it was loaded prior?", true);
            });

            return promise;
        }

        //This function fetches multiple assets from the same bundle. It will return them all in the order they appear.
        //If you would like to load an array of assets from different asset bundles, please just call FetchAsset().
        //Please note that if you are loading a group of assets from the same bundle, this is faster than doing a fetch
        //asset on each asset due to the iteration you need to do to find the asset.
        public IPromise<T[]> FetchAssets<T>(string assetBundleName, string[] assetNames, bool cacheAssets, bool errorOnNotFound=true) where T : Object
        {
            string[] assetBundleNames = new string[]{assetBundleName};
            return FetchAssets<T>(assetBundleNames, assetNames, cacheAssets, errorOnNotFound);
        }

        //This function fetches multiple assets from the same bundle. It will return them all in the order they appear.
        //If you would like to load an array of assets from different asset bundles, please just call FetchAsset().
        //Please note that if you are loading a group of assets from the same bundle, this is faster than doing a fetch
        //asset on each asset due to the iteration you need to do to find the asset.
        public IPromise<T[]> FetchAssets<T>(string[] assetBundleNames, string[] assetNames, bool cacheAssets=false, bool errorOnNotFound=true) where T : Object
        {   
            string errorString = string.Empty;
            DebugOverlay.Log("AssetBundleManager: Fetching assets with multiple bundleNames.", true, 2);

            Promise<T[]> promise = new Promise<T[]>();

            if (loadedAssetBundles == null || loadedAssetBundles.Count <= 0) {
                errorString = "AssetBundleManager: loadedAssetBundle is null or empty.";
                DebugOverlay.LogError(errorString, true);
                promise.Reject(new System.NullReferenceException(errorString));
                return promise;
            }

            List<IPromise<T>> promises = new List<IPromise<T>>();
            for (int i = 0; i < assetNames.Length; i++) {
                string assetName = assetNames[i];
                string assetBundleToLoadFrom = null;
                DebugOverlay.Log("AssetBundleManager: Processing " + assetName, true, 2);

                foreach (string assetBundleName in assetBundleNames) {
                    // A single unloaded bundle name rejects the whole batch, even when an earlier
                    // bundle in the list holds the asset.
                    if (!HasLoadedAssetBundle(assetBundleName)) {
                        string rejectReasoning = "Asset bundle " + assetBundleName + " not loaded yet.";
                        DebugOverlay.LogError(rejectReasoning, true);
                        promise.Reject(new System.Exception(rejectReasoning));
                        return promise;
                    }

                    if (HasAssetInBundle(assetBundleName, assetName)) {
                        assetBundleToLoadFrom = assetBundleName;
                        break;
                    }
                }

                // Names found in no bundle are logged and resolve as null, so the resolved array
                // lines up with assetNames.
                if (assetBundleToLoadFrom != null) {
                    IPromise<T> assetPromise = FetchAsset<T>(assetBundleToLoadFrom, assetName, cacheAssets, errorOnNotFound);
                    if (assetPromise != null) {
                        promises.Add(assetPromise);
                    }
                } else {
                    string assetNotFound = "AssetBundleManager: Asset " + assetName + " is not found in " + assetBundleToLoadFrom;
                    DebugOverlay.LogError(assetNotFound, true);
                    Promise<T> notFoundPromise = new Promise<T>();
                    notFoundPromise.Resolve(null);
                    promises.Add(notFoundPromise);
                    continue;
                }

            }

            // All rejects on the first failing fetch. That failure is re-wrapped as a
            // NullReferenceException whatever its original type.
            Promise<T>.All(promises.ToArray()).Then(
                (IEnumerable<T> assets) => {
                    DebugOverlay.Log("AssetBundleManager: Done loading assets! Count is: " + assets.Count(), true, 2);
                    foreach (T asset in assets.ToArray()) {
                        if (asset == null) {
                            continue;
                        }

                        DebugOverlay.Log("AssetBundleManager: Loaded asset: " + asset.name, true, 2);
                    }
                    promise.Resolve(assets.ToArray());
                }
            ).Catch(
                (System.Exception exception) => {
                    errorString = "AssetBundleManager: Error in fetching assets: " + exception;
                    DebugOverlay.LogError(errorString, true);
                    promise.Reject(new System.NullReferenceException(errorString));
                }
            );

            return promise;
        }

        //Probably don't need this. This will load asset bundles asynchronously. If there's an error, the
        //promise will be rejected. You can chain this with FetchAssets or FetchAsset.
        //Please note - this will not throw an error if the assetBundle you are loading is already loaded.
        public IPromise<AssetBundle> LoadAssetBundle(string assetBundleToLoad)
        {
            Promise<AssetBundle> promise = new Promise<AssetBundle>();
            
            // A bundle that is already loaded resolves at once with the existing instance, so it
            // is never loaded twice from disk.
            if (HasLoadedAssetBundle(assetBundleToLoad)) {
                DebugOverlay.Log("Did not load " + assetBundleToLoad + " as it is already loaded.", true, 1);
                Option<AssetBundle> loadedAssetBundle = GetAssetBundle(loadedAssetBundles, assetBundleToLoad, silenceLoggers:true);
                loadedAssetBundle.Match(
                (AssetBundle assetBundle) => {
                    promise.Resolve(assetBundle);
                },
                () => {
                    string error = "Could not get the asset bundle named " + assetBundleToLoad;
                    DebugOverlay.LogError(error, true);
                    promise.Reject(new System.Exception(error));
                });

                return promise;
            }

            DebugOverlay.Log("Loading asset bundle: " + assetBundleToLoad, true, 1);
            // The bundle is read from StreamingAssets; the file name given must match a file at
            // that path.
            AssetBundleCreateRequest createRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, assetBundleToLoad));

            createRequest.completed += (AsyncOperation asyncOperation) => {
                AssetBundleCreateRequest result = asyncOperation as AssetBundleCreateRequest;
                if (result == null || result.assetBundle == null) {
                    DebugOverlay.LogError("Asset bundle promise rejecting", true);
                    promise.Reject(new System.Exception(assetBundleToLoad + " could not be loaded! Are you sure this bundle exists?"));
                } else {
                    Debug.Log("Asset bundle promise resolving " + assetBundleToLoad);
                    // Registering the bundle before resolving lets code chained on the promise
                    // fetch from it straight away.
                    AddAssetBundle(result.assetBundle);
                    promise.Resolve(result.assetBundle);
                }
            };

            return promise;
        }

        //Easy wrapper for unloading an asset bundle. You can specify whether or not to 
        //remove all it's corresponding objects. If yes, without destroying the returned object,
        //we will remove all associated cached assets that are currently loaded through this asset bundle.
        public void UnloadAssetBundle(string assetBundleToUnload, bool unloadAllObjects)
        {   
            GetAssetBundle(loadedAssetBundles, assetBundleToUnload, silenceLoggers:true).Match(
            (AssetBundle assetBundle) => {
                if (unloadAllObjects) {
                    // GetAllAssetNames returns full lower-cased paths. Path and extension are cut
                    // to match object names in the cache, so objects whose name contains a dot are
                    // not found and stay cached.
                    foreach (string assetInBundle in assetBundle.GetAllAssetNames()) {
                        string[] pathParts = assetInBundle.Split(new char[]{'/'});
                        string fileNameWithExtension = pathParts[pathParts.Length - 1];
                        string fileName = fileNameWithExtension.Split(new char[]{'.'})[0];
                        CachedAsset maybeCachedAsset = GetFromCache(assetBundle.name, fileName);
                        if (maybeCachedAsset != null) {
                            _cachedAssets.Remove(maybeCachedAsset);
                        }
                    }
                }

                //Remove from loaded asset bundles
                loadedAssetBundles.Remove(assetBundle);

                assetBundle.Unload(unloadAllObjects);
            },
            () => {
                 DebugOverlay.Log("No need to unload " + assetBundleToUnload, true, 1);
            });
        }

        public bool HasLoadedAssetBundle(string assetBundleName)
        {
            if (loadedAssetBundles == null || loadedAssetBundles.Count <= 0) {
                return false;
            }

            foreach (AssetBundle bundle in loadedAssetBundles) {
                if (bundle == null) {
                    continue;
                }

                // Bundles that were destroyed compare equal to null in Unity and are skipped
                // instead of throwing.
                if (bundle.name == assetBundleName) {
                    return true;
                }
            }

            return false;
        }

        //Checks to see if the asset is in the corresponding asset bundle.
        public bool HasAssetInBundle(string assetBundleName, string assetName)
        {
            if (loadedAssetBundles == null) {
                return false;
            }

            bool isInBundle = false;
            GetAssetBundle(loadedAssetBundles, assetBundleName, silenceLoggers:true).Match(
            (AssetBundle assetBundle) => {
                // The name must match as Unity's AssetBundle.Contains matches it.
                if (assetBundle.Contains(assetName)) {
                    isInBundle = true;
                }
            }, 
            () => {
                DebugOverlay.LogError("Asset name " + assetName + " is not in bundle " + assetBundleName, true);
            });
            return isInBundle;
        }
            
        void AddToCache(string bundleName, Object objectToCache)
        {
            if (_cachedAssets == null) {
                _cachedAssets = new List<CachedAsset>();
            }

            if (objectToCache.name == "ebi_tempura") {
                Debug.Log("here");
            }

            _cachedAssets.Add( new CachedAsset(bundleName, objectToCache) );
        }

		/// <summary>
		/// Linear scan over all cached entries; the cost grows with the cache size.
		/// </summary>
		CachedAsset GetFromCache(string bundleName, string assetId)
        {
            if (_cachedAssets == null) {
                return null;
            }

            foreach (CachedAsset cached in _cachedAssets) {
                if (cached.assetBundle == bundleName && string.Equals(cached.assetId, assetId, System.StringComparison.OrdinalIgnoreCase)) {
                    return cached;
                }
            }

            return null;
		}

        void AddAssetBundle(AssetBundle assetBundle)
        {
            if (assetBundle == null) {
                DebugOverlay.LogError("Cannot load the loaded asset bundle", true);
                return;
            }
            if (loadedAssetBundles == null) {
                loadedAssetBundles = new List<AssetBundle>();
            }
            // Duplicates are skipped by name, so two bundles with the same name are never both
            // listed.
            if (HasLoadedAssetBundle(assetBundle.name)) {
                Debug.LogWarning("Has already loaded the asset bundle " + assetBundle.name);
                return;
            }
            loadedAssetBundles.Add(assetBundle);
        }

        Option<AssetBundle> GetAssetBundle(
            List<AssetBundle> loadedAssetBundles,
            string assetBundleName,
            bool silenceLoggers=true
        ) {
            if (loadedAssetBundles == null) {
                DebugOverlay.LogError("AssetBundleManager: loadedAssetBundles is null!", true);
                return Option<AssetBundle>.None();
            }

            foreach (AssetBundle assetBundle in loadedAssetBundles) {
                if (assetBundle == null) {
                    continue;
                }

                if (assetBundle.name == assetBundleName) {
                    return Option<AssetBundle>.Some(assetBundle);
                }
            }

            if (assetBundleName == null) {
                assetBundleName = string.Empty;
            }

            // Every caller in this class passes true, so this message never appears from these
            // call sites.
            if (!silenceLoggers) {
                DebugOverlay.LogError("AssetBundleManager: Could not get the asset bundle " + assetBundleName, true);
            }

            return Option<AssetBundle>.None();
        }
	}
}
