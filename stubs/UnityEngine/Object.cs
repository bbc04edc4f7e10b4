// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public class Object {
        string _name;
        internal bool destroyed;

        public string name {
            get { Component c = this as Component; return c != null ? c.gameObject.name : _name; }
            set { Component c = this as Component; if (c != null) c.gameObject.name = value; else _name = value; }
        }

        static bool IsNull(Object o) {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object o) {
            return !IsNull(o);
        }

        public override bool Equals(object other) {
            Object o = other as Object;
            return (other == null || !ReferenceEquals(o, null)) && this == o;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override string ToString() {
            // This gives just the name, while Unity's ToString adds the type in parentheses, as in
            // "Cube (UnityEngine.GameObject)".
            return IsNull(this) ? "null" : name;
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)Engine.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            return (T)Engine.Clone(original, parent);
        }

        public static Object Instantiate(Object original) {
            return Engine.Clone(original, null);
        }

        public static void Destroy(Object obj) {
            Engine.Destroy(obj);
        }

        // Only a root object (or a component on one) is kept, as in the engine.
        public static void DontDestroyOnLoad(Object target) {
            Component c = target as Component;
            GameObject go = c != null ? c.gameObject : target as GameObject;
            if (go == null) return;
            if (go.transform.parent != null) {
                Debug.LogWarning(go.name + " is not kept: it has a parent.");
                return;
            }
            if (!go.isPrefab) go.SetScene(SceneData.dontDestroyOnLoad);
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool isPrefab;
        bool _active = true;

        public Transform transform { get; private set; }

        public GameObject gameObject {
            get { return this; }
        }

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            sceneData = SceneData.Target;
            Engine.objects.Add(this);
        }

        public bool activeSelf {
            get { return _active; }
        }

        public bool activeInHierarchy {
            get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // Not a prefab, not destroyed: gets messages.
        internal bool IsLive {
            get { return !destroyed && !transform.root.gameObject.isPrefab; }
        }

        public Scene scene {
            get { return new Scene(transform.root.gameObject.sceneData); }
        }

        public void SetActive(bool value) {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy && IsLive) Engine.ActiveChanged(this, value);
        }

        internal void SetActiveQuiet(bool value) {
            _active = value;
        }

        internal void SetScene(SceneData data) {
            sceneData = data;
            foreach (Transform child in transform) child.gameObject.SetScene(data);
        }

        internal void Attach(Component component) {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type) {
            foreach (Component c in components) {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive) {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) {
                if (c is T) found.Add((T)(object)c);
            }
            foreach (Transform child in transform) child.gameObject.Collect(found, includeInactive);
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        // Components it requires are added first; Awake runs at once on an active object.
        public Component AddComponent(Type type) {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(required.type) == null) AddComponent(required.type);
            }
            Component component = Engine.Create(type);
            Attach(component);
            Engine.Added(component);
            return component;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component {
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour {
    }

    public class Transform : Component, IEnumerable {
        Transform _parent;
        readonly List<Transform> _children = new List<Transform>();

        public Vector3 localScale = Vector3.one;

        public Transform parent {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform root {
            get { return _parent == null ? this : _parent.root; }
        }

        // The object joins its new parent's scene.
        public void SetParent(Transform parent, bool worldPositionStays = true) {
            if (_parent != null) _parent._children.Remove(this);
            _parent = parent;
            if (parent != null) {
                parent._children.Add(this);
                gameObject.SetScene(parent.gameObject.sceneData);
            }
        }

        internal void Detach() {
            if (_parent != null) _parent._children.Remove(this);
            _parent = null;
        }

        // A child by name, or a path of names split by '/'; inactive children are found too.
        public Transform Find(string name) {
            Transform current = this;
            foreach (string part in name.Split('/')) {
                Transform next = null;
                foreach (Transform child in current._children) {
                    if (child.gameObject.name == part) { next = child; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() {
            return new List<Transform>(_children).GetEnumerator();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public Type type;

        public RequireComponent(Type requiredComponent) {
            type = requiredComponent;
        }
    }
}
