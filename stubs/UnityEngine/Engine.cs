// Stand-in for the engine's player loop: host controls (frames, input, scene builders, reset), life cycle and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    /// <summary>
    /// Host controls, not part of the real engine. A frame runs, in order: the async operations
    /// begun in an earlier frame complete (their completed handlers run), Start for components
    /// that haven't started, Update, then one-frame input is cleared.
    /// </summary>
    public static class Engine {
        // Fixed step of one frame, in seconds.
        public static float frameTime = 1f / 30f;

        // Set by Application.Quit.
        public static bool quitRequested;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        // Awake calls held back while a scene is built or a tree is cloned.
        static List<Component> _deferred;
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        public static void RegisterScene(string name, Action builder) {
            builders[name] = builder;
        }

        /// <summary>
        /// Marks an object as a prefab: kept out of every scene, no messages, not on screen. Mark
        /// it before adding components (and parent children to it before adding theirs), so no
        /// Awake runs on the prefab; Instantiate gives a live clone in the active scene.
        /// </summary>
        public static GameObject MakePrefab(GameObject gameObject) {
            gameObject.transform.Detach();
            gameObject.isPrefab = true;
            gameObject.SetScene(null);
            return gameObject;
        }

        public static void ReleaseKey(KeyCode key) {
            Input.keysUp.Add(key);
        }

        public static void SetTouches(params Touch[] touches) {
            Input.touches = touches;
        }

        public static void ReleaseMouse(int button) {
            Input.mouseUp.Add(button);
        }

        public static void RaiseLowMemory() {
            Application.RaiseLowMemory();
        }

        public static bool IsPending {
            get {
                if (operations.Count > 0) return true;
                foreach (MonoBehaviour b in behaviours) {
                    if (!b.started && b.awoken && Runs(b)) return true;
                }
                return false;
            }
        }

        public static int RunUntilIdle(int maxFrames = 1000) {
            int frames = 0;
            do {
                Step();
                frames++;
            } while (IsPending && frames < maxFrames);
            return frames;
        }

        public static void Step() {
            Time.Advance(frameTime);
            foreach (AsyncOperation operation in operations.ToArray()) {
                if (operation.frameBegun >= Time.frameCount) continue;
                operations.Remove(operation);
                operation.Complete();
            }
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] current = behaviours.ToArray();
            foreach (MonoBehaviour b in current) {
                if (b.started || !b.awoken || !Runs(b)) continue;
                b.started = true;
                Send(b, "Start");
            }
            // Only Start and Update are sent each frame. Unity also sends messages such as
            // FixedUpdate, LateUpdate and OnEnable, which this stub never sends.
            foreach (MonoBehaviour b in current) {
                if (b.started && Runs(b)) Send(b, "Update");
            }
            Input.Clear();
        }

        static bool Runs(Behaviour b) {
            return !b.destroyed && b.gameObject.activeInHierarchy && b.gameObject.IsLive;
        }

        /// <summary>
        /// Clears all engine state for a test: objects, scenes, builders, operations, bundles,
        /// input, time, PlayerPrefs, Social.Active, AudioListener.volume, SystemInfo values, the
        /// billing stand-in's allowance and Application.lowMemory listeners. SceneManager.sceneLoaded
        /// listeners stay.
        /// </summary>
        public static void Reset() {
            foreach (GameObject go in objects) {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            operations.Clear();
            builders.Clear();
            _deferred = null;
            SceneData.Reset();
            AssetBundle.UnloadAllAssetBundles(true);
            Resources.Reset();
            Input.Clear();
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Social.Active = new SocialPlatforms.Local();
            AudioListener.volume = 1f;
            SystemInfo.Reset();
            Purchasing.StandardPurchasingModule.nextPurchasePaid = false;
            Application.Reset();
            quitRequested = false;
        }

        // Runs a scene builder; its Awake calls run once all its objects exist.
        internal static void Build(SceneData scene) {
            SceneData.loading = scene;
            List<Component> outer = _deferred;
            _deferred = new List<Component>();
            try {
                Action builder;
                if (builders.TryGetValue(scene.name, out builder)) builder();
                else new GameObject(scene.name);
                WakeDeferred();
            } catch (Exception e) {
                Debug.LogError(e);
            } finally {
                _deferred = outer;
                SceneData.loading = null;
            }
        }

        static void WakeDeferred() {
            List<Component> list = _deferred;
            _deferred = null;
            foreach (Component c in list) {
                if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
            }
        }

        internal static Component Create(Type type) {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
                return (Component)Activator.CreateInstance(type, true);
            }
            return (Component)RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void Added(Component component) {
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null) behaviours.Add(mb);
            if (!component.gameObject.IsLive) return;
            if (_deferred != null) _deferred.Add(component);
            else if (component.gameObject.activeInHierarchy) Wake(component);
        }

        static void Wake(Component c) {
            Behaviour b = c as Behaviour;
            if (b == null) return;
            if (!b.awoken) {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        // A component first made active gets its Awake.
        internal static void ActiveChanged(GameObject go, bool active) {
            if (!active) return;
            foreach (Component c in go.GetComponentsInChildren<Component>(true)) {
                Behaviour b = c as Behaviour;
                if (b == null || !b.gameObject.activeInHierarchy) continue;
                if (_deferred != null) _deferred.Add(b);
                else Wake(b);
            }
        }

        // Calls a message by name (private ones included); an exception is logged, as in the engine.
        internal static void Send(Component c, string message) {
            if (!(c is MonoBehaviour)) return;
            Type type = c.GetType();
            string key = type.AssemblyQualifiedName + "." + message;
            MethodInfo method;
            if (!_methods.TryGetValue(key, out method)) {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _methods[key] = method;
            }
            if (method == null) return;
            try {
                method.Invoke(c, null);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Takes effect at the call, including OnDestroy and removal from the object list and
        /// hierarchy, whereas Unity's Object.Destroy delays the actual destruction until after the
        /// current Update loop.
        /// </summary>
        internal static void Destroy(Object obj) {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null) {
                foreach (Transform child in go.transform) Destroy(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.transform.Detach();
                go.destroyed = true;
                objects.Remove(go);
            } else if (component != null && !(component is Transform)) {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            } else if (component == null) {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c) {
            Behaviour b = c as Behaviour;
            if (b != null && b.awoken && c.gameObject.IsLive) {
                Send(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        // Clones a whole object tree; references to objects inside the tree point at the clones.
        internal static Object Clone(Object original, Transform parent) {
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : original as GameObject;
            if (source == null) {
                Object copy = (Object)original.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> created = new List<Component>();
            List<Component> outer = _deferred;
            _deferred = new List<Component>();
            // created holds each source component and its copy, in pairs.
            GameObject root = CloneTree(source, map, created);
            root.name = source.name + "(Clone)";
            for (int i = 0; i < created.Count; i += 2) CopyFields(created[i], created[i + 1], map);
            if (parent != null) root.transform.SetParent(parent);
            else root.SetScene(SceneData.Target);
            List<Component> woken = _deferred;
            _deferred = outer;
            foreach (Component c in woken) Added(c);
            return component != null ? (Object)map[component] : root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> created) {
            GameObject go = new GameObject(source.name);
            go.SetActiveQuiet(source.activeSelf);
            // Only the active state and local scale carry over from the source transform, whereas
            // Unity's Instantiate also keeps the original's position and rotation.
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components) {
                if (c is Transform) continue;
                Component copy = Create(c.GetType());
                go.Attach(copy);
                map[c] = copy;
                created.Add(c);
                created.Add(copy);
                _deferred.Add(copy);
            }
            foreach (Transform child in source.transform) {
                CloneTree(child.gameObject, map, created).transform.SetParent(go.transform);
            }
            return go;
        }

        // Serialized fields (public or [SerializeField]) of scripts; every field of the stand-ins.
        static void CopyFields(Component source, Component target, Dictionary<object, object> map) {
            Assembly stubs = typeof(Object).Assembly;
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (t.Assembly != stubs && ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))) continue;
                    f.SetValue(target, Map(f.GetValue(source), map));
                }
            }
        }

        static object Map(object value, Dictionary<object, object> map) {
            if (value == null) return null;
            object mapped;
            if (map.TryGetValue(value, out mapped)) return mapped;
            if (value is Events.UnityEventBase) return ((Events.UnityEventBase)value).Clone(d => (Delegate)Map(d, map));
            // Plain delegates are copied too, retargeted onto clones where their target lies
            // inside the tree. Unity doesn't serialize such delegates, so there a clone starts
            // without them.
            Delegate d2 = value as Delegate;
            if (d2 != null) {
                Delegate result = null;
                foreach (Delegate single in d2.GetInvocationList()) {
                    object target;
                    Delegate part = single.Target != null && map.TryGetValue(single.Target, out target)
                        ? Delegate.CreateDelegate(single.GetType(), target, single.Method) : single;
                    result = Delegate.Combine(result, part);
                }
                return result;
            }
            Type type = value.GetType();
            if (type.IsArray) {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Map(item, map));
                return list;
            }
            // Any other value, a Dictionary or a serializable class instance included, is shared
            // by reference with the original. Unity's Instantiate gives the clone its own copy of
            // serializable class fields and leaves unserializable ones at their defaults.
            return value;
        }
    }
}
