namespace Wellador
{
    /// <summary>
    /// The bundles to load before a scene opens and those to unload, through assetManager.
    /// </summary>
    public class BundleLoadingParameters
    {
        public string[] bundlesToLoad;
        public AssetBundleManager assetManager;
        public string[] bundlesToUnload;

        public BundleLoadingParameters(string[] bundlesToLoad, AssetBundleManager assetManager, string[] bundlesToUnload = null)
        {
            this.bundlesToLoad = bundlesToLoad;
            this.assetManager = assetManager;
            this.bundlesToUnload = bundlesToUnload;
        }
    }
}
