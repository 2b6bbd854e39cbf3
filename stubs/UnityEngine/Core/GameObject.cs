// Stand-in for Unity's UnityEngine.GameObject: components, active state, tags, layers, lookups (placeholders see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroyOnLoad;
        internal int _sceneHandle;
        /// <summary>The frame in which a scan of the whole scene (or of a subtree's transforms) handed this object out:
        /// the code is then asking what the object holds, so GetComponent on a placeholder adds nothing that frame.</summary>
        internal int _scannedAt = -1;
        internal bool AutoAdds => _placeholder && _scannedAt != Time.frameCount;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _isAsset = asset;
            // Each object gets a RectTransform instance here, reported as a plain Transform until
            // FindOwn sets _isRect, whereas in Unity a new GameObject gets a Transform.
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (!asset) Engine.AddRoot(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        public int layer { get; set; }
        /// <summary>
        /// Any tag string is accepted here, while Unity throws when a tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public Scene scene => new Scene(_sceneHandle);
        public bool CompareTag(string t) => _tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.OnActiveChanged(this, after);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType), "AddComponent: the type is null (no such class)");
            return Engine.AddComponent(this, componentType, false);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            var c = FindOwn(type);
            if (c != null) return c;
            // When AutoAdds holds, a missing component is created and returned by
            // Placeholders.AutoAdd, whereas Unity's GetComponent never adds a component and gives
            // null.
            return AutoAdds ? Placeholders.AutoAdd(this, type) : null;
        }
        public Component GetComponent(string type) => _components.FirstOrDefault(c => IsAlive(c) && c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = (T)(object)FindOwn(typeof(T)); return component != null; }

        internal Component FindOwn(Type type)
        {
            if (type == typeof(RectTransform) && (_transform._isRect || _placeholder)) { _transform._isRect = true; return _transform; }
            foreach (var c in _components)
                if (IsAlive(c) && type.IsInstanceOfType(c))
                {
                    if (c == _transform && type == typeof(RectTransform) && !_transform._isRect) continue;
                    return c;
                }
            return null;
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => _components.Where(c => IsAlive(c) && type.IsInstanceOfType(c) && (c != _transform || type != typeof(RectTransform) || _transform._isRect || _placeholder)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var own = FindOwn(type); // as in Unity, the object itself is searched even when inactive
            if (own != null) return own;
            foreach (var go in Walk(includeInactive))
            {
                var c = go.FindOwn(type);
                if (c != null) return c;
            }
            // Same auto-add as in GetComponent, on this object, where Unity would return null.
            return AutoAdds ? Placeholders.AutoAdd(this, type) : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = Walk(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();
            if (typeof(Transform).IsAssignableFrom(type)) foreach (var c in found) c.gameObject._scannedAt = Time.frameCount;
            return found;
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && t.gameObject != this) continue;
                var c = t.gameObject.FindOwn(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t._parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        /// <summary>This object and its descendants, depth first (only active ones unless includeInactive).</summary>
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in _transform._children.ToArray())
                foreach (var go in child.gameObject.Walk(includeInactive))
                    yield return go;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var mb in _components.OfType<MonoBehaviour>().ToArray())
                any |= Engine.CallByName(mb, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored: each object gets the message with
            // DontRequireReceiver, so nothing is logged when no object receives it, whereas Unity
            // reports a missing receiver under RequireReceiver.
            foreach (var go in Walk(false)) go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                var path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                var rootName = path.Substring(0, slash);
                foreach (var root in Engine.Roots())
                    if (root.name == rootName && root.activeInHierarchy)
                    {
                        var t = root.transform.FindStrict(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.AllSceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.AllSceneObjects().FirstOrDefault(go => go._tag == tag && go.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllSceneObjects().Where(go => go._tag == tag && go.activeInHierarchy).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            BuildPrimitive(go, type);
            return go;
        }
        /// <summary>Adds the primitive's mesh, renderer and collider (written beside the renderer stand-in).</summary>
        static partial void BuildPrimitive(GameObject go, PrimitiveType type);
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
