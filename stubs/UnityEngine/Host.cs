// Stand-in for the Unity 4 player loop (stand-in only, not a Unity name): Host.Step runs one frame, Host.Reset clears everything.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<WeakReference<MovieTexture>> movies = new List<WeakReference<MovieTexture>>();
        static bool inStep, inEndOfFrame;

        /// While true, new GameObjects are prefab templates: not part of the live scene.
        internal static bool BuildingTemplate;

        /// Frames stepped since the start (or the last Reset).
        public static int Frame { get; private set; }

        /// Runs one frame of 1/30 s: input, gestures, Awake/Start/Update, coroutines, animations, OnGUI, end-of-frame.
        public static void Step()
        {
            inStep = true;
            try
            {
                Frame++;
                // Time and deltaTime are fixed by the frame count, so frame 45 gives 1.5 s. Unity
                // measures them from the real clock.
                Time._delta = FrameTime;
                Time._time = (float)(Frame / 30.0);
                Input.BeginFrame();
                Guard(() => global::FingerGestures.HostStep());

                // Awake for objects that became active without going through a call that wakes them.
                foreach (GameObject g in objects.ToArray())
                    if (!g._destroyed && g._transform._parent == null && g.activeInHierarchy) WakeHierarchy(g);

                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (Runs(b) && !b._started) { b._started = true; Call(b, "Start"); }
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (Runs(b) && b._started) Call(b, "Update");

                ResumeCoroutines(false);

                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (Runs(b) && b._started) Call(b, "LateUpdate");

                // Animations advance after LateUpdate here. Unity evaluates them between Update
                // and LateUpdate, so in Unity LateUpdate sees the current frame's animated values,
                // while here it sees the previous frame's.
                StepMedia();
                FlushDestroy();

                Guard(() => GUI.HostBeginFrame());
                // OnGUI runs once per frame here. Unity calls it again for each GUI event, with at
                // least a layout and a repaint pass every frame.
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (Runs(b) && b._started) Call(b, "OnGUI");
                Guard(() => GUI.HostEndFrame());

                inEndOfFrame = true;
                ResumeCoroutines(true);
                inEndOfFrame = false;
                FlushDestroy();
                Input.EndFrame();
            }
            finally { inStep = false; inEndOfFrame = false; }
        }

        /// Clears the scene, time, coroutines, input and the Resources cache.
        public static void Reset()
        {
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear(); movies.Clear();
            Frame = 0;
            Time._time = 0; Time._delta = FrameTime;
            Input.Reset();
            Resources.ClearCache();
            AudioListener.pause = false; AudioListener.volume = 1f;
            GUI.HostReset(); global::FingerGestures.HostReset(); HTMLEngine.HtEngine.HostReset();
            BuildingTemplate = false; inStep = false; inEndOfFrame = false;
        }

        static Host() { Time._delta = FrameTime; }

        // ---------------------------------------------------------------- scene registry

        internal static void Register(GameObject g) { objects.Add(g); }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < objects.Count; i++) if (!objects[i]._destroyed) yield return objects[i];
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b._destroyed && b._awoken && b._enabled && b._go != null && !b._go._destroyed && b._go.activeInHierarchy;
        }

        internal static void RegisterBehaviour(MonoBehaviour b) { behaviours.Add(b); }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour b)
            {
                RegisterBehaviour(b);
                if (c._go.activeInHierarchy) Awake(b);
            }
        }

        static void Awake(MonoBehaviour b)
        {
            if (b._awoken) return;
            b._awoken = true;
            Call(b, "Awake");
            if (b._enabled && !b._destroyed) Call(b, "OnEnable");
        }

        /// Awake (then OnEnable) for the not yet awoken behaviours of the active part of the hierarchy; OnEnable for the others.
        internal static void WakeHierarchy(GameObject g)
        {
            if (!g._live || !g.activeInHierarchy) return;
            foreach (Transform t in g._transform.SelfAndDescendants())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject._components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b._destroyed) continue;
                    if (!b._awoken) Awake(b);
                    else if (b._enabled && b._disabledByDeactivation) { b._disabledByDeactivation = false; Call(b, "OnEnable"); }
                }
            }
        }

        /// OnDisable for the behaviours that stopped running and the end of their coroutines, like Unity.
        internal static void OnDeactivated(GameObject g)
        {
            if (!g._live) return;
            foreach (Transform t in g._transform.SelfAndDescendants())
                foreach (Component c in t.gameObject._components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || !b._awoken || b._destroyed) continue;
                    StopCoroutines(b);
                    if (b._enabled && !b._disabledByDeactivation) { b._disabledByDeactivation = true; Call(b, "OnDisable"); }
                }
        }

        internal static void EnabledChanged(Behaviour beh)
        {
            if (!(beh is MonoBehaviour b) || !b._awoken || b._go == null || !b._go._live || !b._go.activeInHierarchy) return;
            Call(b, b._enabled ? "OnEnable" : "OnDisable");
        }

        static void StepMedia()
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g._destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g._components.ToArray())
                {
                    if (c is Animation a) a.Step(FrameTime);
                    else if (c is AudioSource s && s._enabled) s.Step(FrameTime);
                }
            }
            for (int i = movies.Count - 1; i >= 0; i--)
            {
                if (movies[i].TryGetTarget(out MovieTexture m)) m.Step(FrameTime);
                else movies.RemoveAt(i);
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!Object.IsAlive(obj)) return;
            // Outside Step, Destroy acts at once. In Unity, Destroy is always deferred until after
            // the current frame's update loop.
            if (immediate || !inStep) DoDestroy(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DoDestroy(o);
            }
        }

        static void DoDestroy(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject g)
            {
                foreach (Transform t in g._transform.SelfAndDescendants())
                {
                    GameObject d = t.gameObject;
                    foreach (Component c in d._components.ToArray()) DestroyComponent(c, false);
                }
                foreach (Transform t in g._transform.SelfAndDescendants())
                {
                    t._destroyed = true;
                    t.gameObject._destroyed = true;
                }
                g._transform.SetParentRaw(null);
                objects.RemoveAll(o => o._destroyed);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, true);
            }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c, bool detach)
        {
            if (c._destroyed || c is Transform) return;
            if (c is MonoBehaviour b)
            {
                StopCoroutines(b);
                if (b._awoken)
                {
                    if (b._enabled && b._go.activeInHierarchy && !b._disabledByDeactivation) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                behaviours.Remove(b);
            }
            c._destroyed = true;
            if (detach && c._go != null) c._go._components.Remove(c);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: the routine is null."); return null; }
            if (owner._go != null && (!owner._go._live || !owner._go.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Run(co);
            return co;
        }

        static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines) if (c.owner == b) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                MonoBehaviour b = co.owner;
                if (b._destroyed || (b._go != null && (b._go._destroyed || !b._go.activeInHierarchy))) { co.done = true; continue; }
                if (Ready(co, endOfFrame)) Run(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitFor;
            if (w is WaitForEndOfFrame) return endOfFrame && (co.yieldFrame < Frame || !co.yieldedAtEndOfFrame);
            if (endOfFrame) return false;
            if (w is Coroutine other) return other.done;
            if (co.yieldFrame >= Frame) return false;
            if (w is WaitForSeconds) return Time._time + 1e-4f >= co.resumeAt;
            return true; // null, WWW (loaded at once), anything else: next frame
        }

        static void Run(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (cur is Coroutine other && (other.done || other == co)) continue;
                co.waitFor = cur;
                co.yieldFrame = Frame;
                co.yieldedAtEndOfFrame = inEndOfFrame;
                if (cur is WaitForSeconds ws) co.resumeAt = Time._time + ws.seconds;
                return;
            }
            co.done = true;
        }

        // ---------------------------------------------------------------- calls

        internal static void Call(MonoBehaviour b, string message)
        {
            MethodInfo m = Messages.Find(b.GetType(), message);
            if (m == null) return;
            object r;
            try { r = m.Invoke(b, null); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return; }
            // Any message that returns an IEnumerator is started as a coroutine here, Update
            // included. Unity reports an error for an Update written as a coroutine.
            if (r is IEnumerator e2 && b._go != null) StartCoroutine(b, e2);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        /// Prints an exception like Unity's console does, and the loop goes on.
        internal static void Report(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    /// Finds and caches the methods Unity calls by name (Awake, Start, Update, OnGUI...), private ones included.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type t, string name) { return FindByName(t, name, 0); }

        internal static MethodInfo FindByName(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            lock (cache)
            {
                if (cache.TryGetValue(key, out MethodInfo m)) return m;
                m = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length == parameters && !mi.IsGenericMethodDefinition) { m = mi; break; }
                cache[key] = m;
                return m;
            }
        }
    }

    /// Finds a type by class name (or full name) across the loaded assemblies.
    static class TypeFinder
    {
        static readonly Dictionary<(string, Type), Type> cache = new Dictionary<(string, Type), Type>();
        static bool triedLoad;

        internal static Type Find(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (cache)
            {
                if (cache.TryGetValue((name, baseType), out Type t) && t != null) return t;
                t = Search(name, baseType);
                if (t == null && !triedLoad)
                {
                    triedLoad = true;
                    try { Assembly.Load("M3dp"); } catch { }
                    t = Search(name, baseType);
                }
                cache[(name, baseType)] = t;
                return t;
            }
        }

        static Type Search(string name, Type baseType)
        {
            Type found = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t != null && baseType.IsAssignableFrom(t)) return t;
                if (found != null || a.IsDynamic) continue;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type x in types)
                    if (x != null && x.Name == name && baseType.IsAssignableFrom(x) && !x.IsAbstract) { found = x; break; }
            }
            return found;
        }
    }
}
