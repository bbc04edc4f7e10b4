// Stand-in for the engine's scene management: scenes are built by the host's registered builders.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode {
        Single,
        Additive
    }

    internal class SceneData {
        public string name;
        public bool isLoaded;

        public static readonly List<SceneData> loaded = new List<SceneData>();
        public static SceneData dontDestroyOnLoad = new SceneData("DontDestroyOnLoad", true);
        public static SceneData active;
        // The scene a builder is filling.
        public static SceneData loading;

        public SceneData(string name, bool isLoaded) {
            this.name = name;
            this.isLoaded = isLoaded;
        }

        // Where a new object goes: the scene being built, else the active one.
        public static SceneData Target {
            get {
                if (loading != null) return loading;
                if (active == null) {
                    active = new SceneData("Untitled", true);
                    loaded.Add(active);
                }
                return active;
            }
        }

        public static void Reset() {
            loaded.Clear();
            active = null;
            loading = null;
            dontDestroyOnLoad = new SceneData("DontDestroyOnLoad", true);
        }

        public GameObject[] Roots() {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.objects) {
                if (go.sceneData == this && go.transform.parent == null) roots.Add(go);
            }
            return roots.ToArray();
        }

        public void Unload() {
            foreach (GameObject go in Roots()) Object.Destroy(go);
            isLoaded = false;
            loaded.Remove(this);
            if (active == this) active = loaded.Count > 0 ? loaded[0] : null;
        }
    }

    public struct Scene {
        internal SceneData data;

        internal Scene(SceneData data) {
            this.data = data;
        }

        public string name {
            get { return data != null ? data.name : null; }
        }

        public bool isLoaded {
            get { return data != null && data.isLoaded; }
        }

        public bool IsValid() {
            return data != null;
        }

        public GameObject[] GetRootGameObjects() {
            return data != null ? data.Roots() : new GameObject[0];
        }

        public static bool operator ==(Scene a, Scene b) {
            return a.data == b.data;
        }

        public static bool operator !=(Scene a, Scene b) {
            return a.data != b.data;
        }

        public override bool Equals(object other) {
            return other is Scene && (Scene)other == this;
        }

        public override int GetHashCode() {
            return data != null ? data.GetHashCode() : 0;
        }
    }

    public static class SceneManager {
        // Raised after the builder's Awake calls, before Start.
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount {
            get { return SceneData.loaded.Count; }
        }

        public static Scene GetSceneAt(int index) {
            return new Scene(SceneData.loaded[index]);
        }

        public static Scene GetActiveScene() {
            // Before any scene is loaded and before any object is created, active is null, so this
            // gives an invalid Scene; Unity always has an active scene at run time.
            return new Scene(SceneData.active);
        }

        public static Scene GetSceneByName(string name) {
            foreach (SceneData data in SceneData.loaded) {
                if (data.name == name) return new Scene(data);
            }
            return new Scene();
        }

        // Runs the scene's builder when the operation completes; Single unloads every other scene.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
            return new AsyncOperation(delegate {
                if (mode == LoadSceneMode.Single) {
                    foreach (SceneData old in SceneData.loaded.ToArray()) old.Unload();
                }
                SceneData data = new SceneData(sceneName, false);
                SceneData.loaded.Add(data);
                if (mode == LoadSceneMode.Single || SceneData.active == null) SceneData.active = data;
                Engine.Build(data);
                data.isLoaded = true;
                if (sceneLoaded != null) sceneLoaded(new Scene(data), mode);
            });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) {
            Scene scene = GetSceneByName(sceneName);
            if (!scene.IsValid()) {
                Debug.LogError("no open scene " + sceneName + " to unload");
                return null;
            }
            return new AsyncOperation(delegate {
                if (scene.isLoaded) scene.data.Unload();
            });
        }
    }
}
