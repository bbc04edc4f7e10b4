/*
 * Loads and closes scenes in a pipeline. LoadScene records the scene and its parameters as
 * loading, unloads and loads the given bundles, then starts the engine's async load. OnSceneLoaded
 * moves the scene onto the open stack, hands the parameters to the first SceneComponent it finds,
 * raises onFinishedLoadingScene and runs the queue. QueueScene defers a load until no load or
 * unload is under way, and UnloadScene counts its pending unloads. Every step that finishes a load
 * or an unload calls ProcessQueue, which starts at most one queued load.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Wellador
{
    /// <summary>
    /// Opens and closes scenes: loads their bundles first, hands the parameters to the scene's
    /// SceneComponent before its Start, and keeps the stack of open scenes, the topmost last.
    /// </summary>
    public static class SceneManager
    {
        /// <summary>
        /// Raised after the parameters have been handed over, and only for scenes that LoadScene
        /// registered.
        /// </summary>
        public static event Action onFinishedLoadingScene;

        /// <summary>
        /// Holds the topmost scene last; a Single-mode load clears the list first.
        /// </summary>
        private static List<string> _openScenes = new List<string>();

        // Scenes whose load is under way, with the parameters to hand them once loaded.
        private static List<KeyValuePair<string, SceneParameters>> _loadingScenes = new List<KeyValuePair<string, SceneParameters>>();

        /// <summary>
        /// Counts the unloads whose async operation has not completed yet; while this is above
        /// zero, no queued load starts.
        /// </summary>
        private static int _unloadsUnderWay = 0;

        private static Queue<Action> _queuedLoads = new Queue<Action>();

        /// <summary>
        /// Names the scene most recently started from the queue; the next queued load waits while
        /// this scene is open.
        /// </summary>
        private static string _lastQueuedScene = null;

        public static void LoadScene(string sceneName, SceneParameters sceneParameters, BundleLoadingParameters bundleLoadingParameters, LoadSceneType loadSceneType)
        {
            // The scene is registered before its bundles load, so GetTopmostScene(true) already
            // reports it and ProcessQueue holds back other loads.
            _loadingScenes.Add(new KeyValuePair<string, SceneParameters>(sceneName, sceneParameters));

            List<IPromise<AssetBundle>> promises = new List<IPromise<AssetBundle>>();
            if (bundleLoadingParameters != null) {
                AssetBundleManager assetManager = bundleLoadingParameters.assetManager;
                if (bundleLoadingParameters.bundlesToUnload != null) {
                    foreach (string bundleToUnload in bundleLoadingParameters.bundlesToUnload) {
                        // Unloads run before loads, so a bundle named in both lists is unloaded
                        // and then loaded again.
                        assetManager.UnloadAssetBundle(bundleToUnload, true);
                    }
                }

                if (bundleLoadingParameters.bundlesToLoad != null) {
                    foreach (string bundleToLoad in bundleLoadingParameters.bundlesToLoad) {
                        promises.Add(assetManager.LoadAssetBundle(bundleToLoad));
                    }
                }
            }

            // The scene loads once all its bundles have.
            Promise<AssetBundle>.All(promises.ToArray()).Then((IEnumerable<AssetBundle> assetBundles) => {
                // Removing the handler before adding it keeps exactly one subscription across any
                // number of loads.
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
                UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
                // PUSH maps to Additive, which keeps the scenes already open; LOAD maps to Single,
                // which replaces them, and OnSceneLoaded then clears the stack.
                LoadSceneMode mode = loadSceneType == LoadSceneType.PUSH ? LoadSceneMode.Additive : LoadSceneMode.Single;
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, mode);
            })
            .Catch((Exception exception) => {
                DebugOverlay.LogError("SceneManager: Could not load " + sceneName + ". " + exception);
                // Dropping the failed entry unblocks the queue; if the same name is loading twice,
                // the earliest entry is the one removed.
                _loadingScenes.RemoveAt(_loadingScenes.FindIndex(loading => loading.Key == sceneName));
                ProcessQueue();
            });
        }

        // Loads the scene once no load is under way and the scene queued before it is closed.
        public static void QueueScene(string sceneName, SceneParameters sceneParameters, BundleLoadingParameters bundleLoadingParameters, LoadSceneType loadSceneType)
        {
            _queuedLoads.Enqueue(() => {
                _lastQueuedScene = sceneName;
                LoadScene(sceneName, sceneParameters, bundleLoadingParameters, loadSceneType);
            });
            ProcessQueue();
        }

        public static void UnloadScene(string sceneName)
        {
            // LastIndexOf removes the topmost copy when the same scene is open twice.
            int index = _openScenes.LastIndexOf(sceneName);
            if (index >= 0) {
                _openScenes.RemoveAt(index);
            }

            AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneName);
            // The engine returns null when it cannot start the unload, and the queue still gets
            // its chance to run.
            if (operation == null) {
                ProcessQueue();
                return;
            }

            _unloadsUnderWay++;
            operation.completed += (AsyncOperation unloaded) => {
                _unloadsUnderWay--;
                ProcessQueue();
            };
        }

        // With includeLoading, a scene still loading counts as the topmost, so an overlay on its
        // way already keeps input from the scenes under it.
        public static string GetTopmostScene(bool includeLoading = false)
        {
            if (includeLoading && _loadingScenes.Count > 0) {
                return _loadingScenes[_loadingScenes.Count - 1].Key;
            }

            if (_openScenes.Count > 0) {
                return _openScenes[_openScenes.Count - 1];
            }

            // Only the first scene, which the engine opened itself, is open.
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) {
                _openScenes.Clear();
            }

            _openScenes.Add(scene.name);

            // A scene not started through LoadScene has no entry here, so it joins the stack but
            // gets no parameters and raises no event.
            int index = _loadingScenes.FindIndex(loading => loading.Key == scene.name);
            if (index < 0) {
                return;
            }

            SceneParameters sceneParameters = _loadingScenes[index].Value;
            _loadingScenes.RemoveAt(index);

            // Only the first root object holding a SceneComponent, inactive ones included,
            // receives the parameters.
            foreach (GameObject rootObject in scene.GetRootGameObjects()) {
                SceneComponent sceneComponent = rootObject.GetComponentInChildren<SceneComponent>(true);
                if (sceneComponent != null) {
                    sceneComponent.ReceiveSceneParameters(sceneParameters);
                    break;
                }
            }

            if (onFinishedLoadingScene != null) {
                onFinishedLoadingScene();
            }

            ProcessQueue();
        }

        private static void ProcessQueue()
        {
            // For example, while one scene is loading, a queued load waits; the ProcessQueue call
            // at the end of OnSceneLoaded then starts it.
            if (_queuedLoads.Count <= 0 || _loadingScenes.Count > 0 || _unloadsUnderWay > 0) {
                return;
            }

            // This shows queued scenes one at a time: two queued popups open one after the other,
            // the second only after the first is unloaded.
            if (_lastQueuedScene != null && _openScenes.Contains(_lastQueuedScene)) {
                return;
            }

            // The dequeued action sets _lastQueuedScene and calls LoadScene, which registers the
            // scene as loading, so later calls return early until it has loaded.
            _queuedLoads.Dequeue()();
        }
    }
}
