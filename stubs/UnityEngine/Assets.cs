// Stand-in for the engine's assets: async operations, asset bundles (folders under StreamingAssets), Resources, TextAsset, Sprite, AudioClip, Texture2D.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
    // Completes in the frame after it begins; a handler added after that runs at once.
    public class AsyncOperation {
        Action<AsyncOperation> _completed;
        internal Action work;
        internal int frameBegun;

        public bool isDone { get; private set; }

        public event Action<AsyncOperation> completed {
            add {
                if (isDone) Call(value);
                else _completed += value;
            }
            remove { _completed -= value; }
        }

        public AsyncOperation() {
            frameBegun = Time.frameCount;
            Engine.operations.Add(this);
        }

        internal AsyncOperation(Action work) : this() {
            this.work = work;
        }

        internal void Complete() {
            try {
                if (work != null) work();
            } catch (Exception e) {
                Debug.LogError(e);
            }
            isDone = true;
            if (_completed == null) return;
            foreach (Action<AsyncOperation> handler in _completed.GetInvocationList()) Call(handler);
        }

        void Call(Action<AsyncOperation> handler) {
            try {
                handler(this);
            } catch (Exception e) {
                Debug.LogError(e);
            }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// A bundle is a folder; each file in it is an asset named after the file without its
    /// extension (.png/.jpg: Sprite, .wav/.ogg/.mp3: AudioClip, any other: TextAsset).
    /// </summary>
    public class AssetBundle : Object {
        static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
        readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        string _folder;

        // A missing folder, or a bundle already loaded, completes with a null assetBundle.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request.work = delegate {
                string name = Path.GetFileName(path);
                if (!Directory.Exists(path) || _loaded.Exists(b => b.name == name)) {
                    Debug.LogError("no bundle folder, or that bundle is loaded: " + path);
                    return;
                }
                AssetBundle bundle = new AssetBundle();
                bundle.name = name;
                bundle._folder = path;
                _loaded.Add(bundle);
                request.assetBundle = bundle;
            };
            return request;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object {
            Type type = typeof(T);
            AssetBundleRequest request = new AssetBundleRequest();
            request.work = delegate {
                string file = FindFile(name);
                if (file == null) return;
                Object asset;
                if (!_assets.TryGetValue(file, out asset) || !type.IsInstanceOfType(asset)) {
                    asset = Resources.Read(file, type);
                    if (asset != null) _assets[file] = asset;
                }
                request.asset = asset;
            };
            return request;
        }

        public bool Contains(string name) {
            return FindFile(name) != null;
        }

        public string[] GetAllAssetNames() {
            List<string> names = new List<string>();
            foreach (string file in Files()) names.Add(("assets/" + name + "/" + Path.GetFileName(file)).ToLowerInvariant());
            return names.ToArray();
        }

        // With true, the objects loaded from the bundle are destroyed too.
        public void Unload(bool unloadAllLoadedObjects) {
            if (unloadAllLoadedObjects) {
                foreach (Object asset in _assets.Values) Destroy(asset);
            }
            _assets.Clear();
            _loaded.Remove(this);
            Destroy(this);
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects) {
            foreach (AssetBundle bundle in _loaded.ToArray()) bundle.Unload(unloadAllObjects);
        }

        string[] Files() {
            List<string> files = new List<string>();
            if (Directory.Exists(_folder)) {
                foreach (string file in Directory.GetFiles(_folder)) {
                    if (!Path.GetFileName(file).StartsWith(".")) files.Add(file);
                }
            }
            files.Sort(StringComparer.OrdinalIgnoreCase);
            return files.ToArray();
        }

        string FindFile(string name) {
            foreach (string file in Files()) {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) return file;
            }
            return null;
        }
    }

    // Reads Resources/ beside the program.
    public static class Resources {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type) {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder)) {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path)) continue;
                Object asset;
                if (!_cache.TryGetValue(file, out asset) || asset == null || !type.IsInstanceOfType(asset)) {
                    asset = Read(file, type);
                    if (asset != null) _cache[file] = asset;
                }
                // The first file whose name matches decides the result. If that file is not of the
                // requested type, this gives null even when another file of the same name would
                // fit, whereas Unity returns the asset of the requested type.
                return asset;
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() {
            // Nothing is unloaded in this stub: the operation only completes on the next frame,
            // and the Resources cache keeps every asset it holds, whereas Unity frees assets that
            // are no longer referenced.
            return new AsyncOperation();
        }

        internal static void Reset() {
            _cache.Clear();
        }

        internal static Object Read(string file, Type type) {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (extension == ".png" || extension == ".jpg" || extension == ".jpeg") {
                asset = type == typeof(Texture2D) ? (Object)new Texture2D(1, 1) : new Sprite();
            } else if (extension == ".wav" || extension == ".ogg" || extension == ".mp3") {
                asset = new AudioClip(WavLength(File.ReadAllBytes(file)));
            } else {
                asset = new TextAsset(File.ReadAllText(file));
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        // The length of a WAV file from its header; one second for anything else.
        static float WavLength(byte[] data) {
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF") return 1f;
            int byteRate = 0;
            for (int i = 12; i + 8 <= data.Length; ) {
                string id = Encoding.ASCII.GetString(data, i, 4);
                int size = BitConverter.ToInt32(data, i + 4);
                if (id == "fmt " && i + 20 <= data.Length) byteRate = BitConverter.ToInt32(data, i + 16);
                else if (id == "data" && byteRate > 0) return (float)size / byteRate;
                i += 8 + size + (size & 1);
            }
            return 1f;
        }
    }

    public class TextAsset : Object {
        public string text { get; private set; }

        public TextAsset(string text) {
            this.text = text;
        }
    }

    public class Sprite : Object {
    }

    public class AudioClip : Object {
        public float length { get; private set; }

        internal AudioClip(float length) {
            this.length = length;
        }
    }

    public class Texture2D : Object {
        /// <summary>
        /// The width and height are ignored here, and the texture keeps no size, unlike Unity's
        /// Texture2D, which has that size.
        /// </summary>
        public Texture2D(int width, int height) {
        }

        /// <summary>
        /// Does nothing in this stub; Unity copies the given rectangle of the screen into the
        /// texture at the destination point.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) {
        }

        // The pixels are blank; an empty image.
        public byte[] EncodeToPNG() {
            return new byte[0];
        }
    }
}
