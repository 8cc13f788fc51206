// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): plain objects with Unity's life cycle, messages sent by reflection, no engine behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        internal bool destroyed;

        string objectName;

        public string name
        {
            get => this is Component c && !(c.gameObject is null) ? c.gameObject.name : objectName;
            set { if (this is Component c && !(c.gameObject is null)) c.gameObject.name = value; else objectName = value; }
        }

        internal int GetInstanceID() => instanceId;

        public override string ToString() => $"{name} ({GetType().Name})";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null || b is null) return (a is null || a.destroyed) && (b is null || b.destroyed);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) EngineHost.pendingDestroys.Add((obj, Time.time + t));
        }

        internal static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go) go.DestroyNow(true);
            else if (obj is Component c) c.DestroyNow(true);
            else if (obj) obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool active = true;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, !components.Contains(typeof(RectTransform)))
        {
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, bool plainTransform, bool startActive = true)
        {
            this.name = name;
            active = startActive;
            transform = plainTransform ? new Transform() : new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            all.Add(this);
        }

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (value == active || destroyed) return;
            bool before = activeInHierarchy;
            active = value;
            Lifecycle.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) Lifecycle.Wake(c);
            return c;
        }

        internal IEnumerable<Component> Live => components.Where(c => !c.destroyed);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && !o);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, includeInactive, results);
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            results.AddRange(go.Live.OfType<T>());
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int cut = path.IndexOf('/');
            string first = cut < 0 ? path : path.Substring(0, cut);
            foreach (GameObject g in all.Where(g => g.name == first && g.activeInHierarchy && (!rooted || g.transform.parent is null)).ToList())
            {
                Transform t = cut < 0 ? g.transform : g.transform.Find(path.Substring(cut + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal void SendMessage(string methodName, object value)
        {
            foreach (Component c in Live.ToList()) Lifecycle.Send(c, methodName, value, true);
        }

        internal void DestroyNow(bool sendMessages)
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow(sendMessages);
            if (sendMessages && activeInHierarchy)
                foreach (Component c in Live.ToList()) Lifecycle.Disable(c);
            if (sendMessages)
                foreach (Component c in Live.ToList()) if (c.awoken) Lifecycle.Send(c, "OnDestroy", null, false);
            foreach (Component c in components) { c.destroyed = true; (c as MonoBehaviour)?.StopAllCoroutines(); }
            transform.DetachFromParent();
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }

        internal void Attach(GameObject go) => owner = go;

        public bool CompareTag(string t) => owner.CompareTag(t);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => owner.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => owner.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        internal void DestroyNow(bool sendMessages)
        {
            if (destroyed || this is Transform) return;
            if (sendMessages && owner.activeInHierarchy) Lifecycle.Disable(this);
            if (sendMessages && awoken) Lifecycle.Send(this, "OnDestroy", null, false);
            destroyed = true;
            (this as MonoBehaviour)?.StopAllCoroutines();
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        internal bool started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && awoken)
                    Lifecycle.Send(this, value ? "OnEnable" : "OnDisable", null, false);
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
            coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.time + time));

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = "";
            Lifecycle.Call(so, "Awake", null);
            Lifecycle.Call(so, "OnEnable", null);
            return so;
        }
    }

    // Engine side: sends the life-cycle messages by reflection, as Unity does.
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        internal static bool Call(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            if (args != null && arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) return false;
            object result;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            return true;
        }

        internal static bool Send(Component c, string name, object arg, bool anyComponent)
        {
            if (c.destroyed || (!anyComponent && !(c is MonoBehaviour))) return false;
            return Call(c, name, arg);
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake", null, false);
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable", null, false);
        }

        internal static void Disable(Component c)
        {
            if (c is Behaviour b && b.enabled && c.awoken) Send(c, "OnDisable", null, false);
            (c as MonoBehaviour)?.StopAllCoroutines();
        }

        // Called after a change that may switch activeInHierarchy for go and its children.
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go.destroyed || go.activeInHierarchy == wasActive) return;
            var subtree = new List<GameObject> { go };
            foreach (Transform child in go.transform.children) Gather(child.gameObject, subtree);
            foreach (GameObject g in subtree)
                foreach (Component c in g.Live.ToList())
                    if (wasActive) Disable(c); else if (g.activeInHierarchy) Wake(c);
        }

        static void Gather(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf) return;
            list.Add(go);
            foreach (Transform child in go.transform.children) Gather(child.gameObject, list);
        }
    }
}
