// Stand-in for Unity 4's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int _id = ++nextId;
        internal bool _destroyed;
        string _name = "";

        public Object() { }

        public virtual string name { get { return _name; } set { _name = value; } }

        internal static bool IsAlive(Object o) { return (object)o != null && !o._destroyed; }

        static bool Same(Object l, Object r)
        {
            bool ln = (object)l == null, rn = (object)r == null;
            if (ln && rn) return true;
            if (rn) return !IsAlive(l);
            if (ln) return !IsAlive(r);
            return ReferenceEquals(l, r);
        }
        public static bool operator ==(Object x, Object y) { return Same(x, y); }
        public static bool operator !=(Object x, Object y) { return !Same(x, y); }
        public static implicit operator bool(Object exists) { return IsAlive(exists); }
        public override bool Equals(object o) { return o is Object u ? Same(this, u) : (o == null && !IsAlive(this)); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// Copies a GameObject hierarchy with its components (or the GameObject of a component, or any other object shallowly).
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }
        /// Destroyed at the end of the current frame (at once when called outside a frame).
        public static void Destroy(Object obj) { Host.Destroy(obj, false); }
        public static void DestroyImmediate(Object obj) { Host.Destroy(obj, true); }

        internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o._id = ++nextId; o._destroyed = false; return o; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _live;
        string _tag = "Untagged";
        int _layer;

        public GameObject(string name)
        {
            this.name = name;
            _live = !Host.BuildingTemplate;
            _transform = new Transform();
            Attach(_transform);
            if (_live) Host.Register(this);
        }

        internal void Attach(Component c) { c._go = this; _components.Add(c); }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        /// <summary>
        /// Any string is accepted here, and null becomes "Untagged". Unity throws for a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
        /// <summary>
        /// Any int is stored. Unity rejects layers outside 0 to 31 with an error and keeps the old
        /// layer.
        /// </summary>
        public int layer { get { return _layer; } set { _layer = value; } }

        internal bool activeInHierarchy
        {
            get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
        }

        /// Unity 4's obsolete 'active': reads activeInHierarchy, writes the object's own state.
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActiveInternal(value); }
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in _transform.SelfAndDescendants()) t.gameObject.SetActiveInternal(state, false);
            if (state) Host.WakeHierarchy(this);
        }

        void SetActiveInternal(bool state, bool wake = true)
        {
            if (_activeSelf == state) return;
            bool was = activeInHierarchy;
            _activeSelf = state;
            if (was && !state) Host.OnDeactivated(this);
            if (!was && state && wake) Host.WakeHierarchy(this);
        }

        // --- components

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className)
        {
            Type t = TypeFinder.Find(className, typeof(Component));
            if (t == null) { Debug.LogError("AddComponent asking for invalid class name '" + className + "'"); return null; }
            return AddComponent(t);
        }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return _transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (_live) Host.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component
        {
            var l = new List<T>();
            foreach (Component c in _components) if (!c._destroyed && c is T t) l.Add(t);
            return l.ToArray();
        }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        // --- scene lookup (live, active objects only, like Unity)

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject g in Host.LiveObjects())
                {
                    if (!g.activeInHierarchy || g.name != parts[0]) continue;
                    if (rooted && g._transform._parent != null) continue;
                    Transform t = g._transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject g in Host.LiveObjects()) if (g.activeInHierarchy && g.name == name) return g;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that no live, active object carries gives null here. Unity throws when the tag
            // is not defined in the project.
            foreach (GameObject g in Host.LiveObjects()) if (g.activeInHierarchy && g._tag == tag) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go != null ? _go._transform : null; } }
        public string tag { get { return _go.tag; } set { _go.tag = value; } }
        public override string name
        {
            get { return _go != null ? _go.name : base.name; }
            set { if (_go != null) _go.name = value; else base.name = value; }
        }

        public T GetComponent<T>() where T : Component { return _go.GetComponent<T>(); }

        public Camera camera { get { return _go.camera; } }
        public Animation animation { get { return _go.animation; } }

        /// Copies a built-in component's state onto its clone (Instantiate); remap maps objects of the copied hierarchy to their copies.
        internal virtual void CopyFrom(Component src, Func<Object, Object> remap) { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Host.EnabledChanged(this);
            }
        }
        internal override void CopyFrom(Component src, Func<Object, Object> remap) { _enabled = ((Behaviour)src)._enabled; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _disabledByDeactivation;

        public MonoBehaviour() { }

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.FindByName(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object r;
            try { r = m.Invoke(this, new[] { value }); }
            catch (System.Reflection.TargetInvocationException e) { Host.Report(e.InnerException ?? e); return null; }
            if (r is IEnumerator e2) return Host.StartCoroutine(this, e2);
            return null;
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            Cloner.CopyScriptFields(src, this, remap);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
        public WaitForEndOfFrame() { }
    }

    /// What StartCoroutine returns; yielding it waits for that coroutine to end.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;          // null, WaitForSeconds end time (float), WaitForEndOfFrame, WWW, Coroutine
        internal float resumeAt;
        internal int yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal bool done;
        internal Coroutine() { }
    }

    public class AsyncOperation { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
