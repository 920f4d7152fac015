// Stand-in for the Unity engine (UnityEngine): objects, game objects and components. Destroyed objects
// compare equal to null, as in the engine; Instantiate deep-copies a hierarchy and points references
// inside it at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId = 0;
        internal readonly int _instanceId = System.Threading.Interlocked.Increment(ref _nextId);
        internal bool _destroyed = false;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }
        public int GetInstanceID() { return _instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && _destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Takes effect at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj) { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Cloner.Clone(original, null);
            Transform t = copy is GameObject g ? g.transform : copy is Component c ? c.transform : null;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }

        public static T FindObjectOfType<T>() where T : Object { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in PlayerLoop.liveObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T tg) found.Add(tg);
                foreach (Component c in go._components)
                    if (c is T tc) found.Add(tc);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        readonly Transform _transform;
        bool _activeSelf = true;

        public int layer = 0;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            PlayerLoop.Register(this);
        }
        public GameObject(string name, params System.Type[] components) : this(name)
        {
            foreach (System.Type t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy { get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy) PlayerLoop.ActivationChanged(this, !before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(System.Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (System.Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.Register(mb);
        }

        public T GetComponent<T>() { foreach (Component c in _components) if (c is T t) return t; return default(T); }
        public Component GetComponent(System.Type type) { foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in _components) if (c is T t) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(false); return all.Length > 0 ? all[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            Collect(this, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> l, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go._components) if (c is T t) l.Add(t);
            for (int i = 0; i < go.transform.childCount; i++) Collect(go.transform.GetChild(i).gameObject, l, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public bool CompareTag(string t) { return tag == t; }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in PlayerLoop.liveObjects) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject != null ? _gameObject.transform : null; } }
        public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public bool CompareTag(string t) { return _gameObject.tag == t; }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(System.Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb._awoken)
                    PlayerLoop.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine._stopped = true; }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(System.Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    /// <summary>Copies objects as the engine's Instantiate does: the serialized fields of each component,
    /// with references to objects inside the copied hierarchy pointed at their copies.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject root = original is GameObject g ? g : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject rootCopy = CopyTree(root, parent, map, pairs);
            rootCopy.name = root.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            // The copies wake once every reference is in place, as the engine does.
            if (rootCopy.activeInHierarchy) PlayerLoop.ActivationChanged(rootCopy, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            PlayerLoop._suspendWake++;
            GameObject copy = new GameObject(src.name);
            copy.layer = src.layer; copy.tag = src.tag;
            copy.SetActive(src.activeSelf);
            PlayerLoop._suspendWake--;
            map[src] = copy;
            map[src.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = src.transform.localPosition;
            copy.transform.localRotation = src.transform.localRotation;
            copy.transform.localScale = src.transform.localScale;
            foreach (Component c in src._components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                PlayerLoop._suspendWake++;
                copy.Attach(cc);
                PlayerLoop._suspendWake--;
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            for (int i = 0; i < src.transform.childCount; i++)
                CopyTree(src.transform.GetChild(i).gameObject, copy.transform, map, pairs);
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (System.Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Behaviour)) { ((Behaviour)dst).enabled = ((Behaviour)src).enabled; break; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null && !(t.Namespace ?? "").StartsWith("UnityEngine")) continue;
                    if (f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            System.Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (v is Array a)
            {
                Array c = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map), i);
                return c;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList c = (IList)Activator.CreateInstance(t);
                foreach (object e in list) c.Add(CopyValue(e, map));
                return c;
            }
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(v is Delegate))
            {
                object c = t.IsValueType ? v : Activator.CreateInstance(t, true);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly) f.SetValue(c, CopyValue(f.GetValue(v), map));
                return c;
            }
            return v;
        }
    }
}
