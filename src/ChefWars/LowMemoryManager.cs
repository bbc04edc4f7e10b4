/*
 * Subscribes to Unity's low-memory notification. Once the base scene is set up, it frees unused
 * resources and may also drop the chef poses bundle, depending on which scene is on top.
 * hasTriggeredOnce is set only by a notification that passes the setup check. DebugLoadedBundles
 * writes the names of all currently loaded asset bundles to the debug overlay.
 */
namespace ChefWars {
    public class LowMemoryManager : UnityEngine.MonoBehaviour {
        public bool hasTriggeredOnce;

        private void Start() {
            UnityEngine.Application.lowMemory += OnLowMemory;
        }

        private void OnLowMemory() {
            // Notifications before the base scene is set up are ignored completely. Nothing is
            // unloaded and the flag stays unchanged.
            if (!BaseScene._hasBeenSetup) {
                return;
            }

            DebugOverlay.Log("LowMemoryManager: Low on memory. Unloading some assets.", true);
            UnloadUnusedAssets();
            hasTriggeredOnce = true;
        }

        public void UnloadUnusedAssets() {
            UnityEngine.Resources.UnloadUnusedAssets();

            string topmostScene = Wellador.SceneManager.GetTopmostScene();
            // Resources.UnloadUnusedAssets has already run at this point. Only the bundle
            // unloading is skipped while the notification scene is on top or the loading overlay
            // is visible.
            if (topmostScene == "NotificationScene" || Game.instance.loadingOverlay.gameObject.activeSelf) {
                return;
            }

            Wellador.AssetBundleManager assetManager = Game.GetComponent<Wellador.AssetBundleManager>();
            // The album, postcard and tutorial scenes keep the chef poses bundle loaded. Any other
            // top scene has it unloaded.
            if (topmostScene != "AlbumScene" && topmostScene != "PostcardScene" && topmostScene != "TutorialScene") {
                assetManager.UnloadAssetBundle(BundleType.CHEF_POSES_BUNDLE, true);
            }

            if (topmostScene == "ChefPackingScene" && topmostScene != "AlbumScene") {
                assetManager.UnloadAssetBundle(BundleType.CHEF_POSES_BUNDLE, true);
            }
        }

        public void DebugLoadedBundles() {
            Wellador.AssetBundleManager assetManager = Game.GetComponent<Wellador.AssetBundleManager>();
            string loadedBundles = string.Empty;
            foreach (UnityEngine.AssetBundle assetBundle in assetManager.loadedAssetBundles) {
                // The result looks like "a; b; ", with a trailing separator. It is an empty string
                // when no bundles are loaded.
                loadedBundles += assetBundle.name + "; ";
            }

            DebugOverlay.Log(loadedBundles);
        }
    }
}
