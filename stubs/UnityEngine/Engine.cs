// Stand-in for the Unity engine (the frame loop, messages, coroutines and scenes); it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Plugins")]
[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine
{
    // The host's and the tests' control of the engine: scenes, frames and a clean start.
    public static partial class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<(int index, AsyncOperation op)> loads = new List<(int, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static int ActiveSceneIndex { get; private set; } = -1;
        public static int FrameCount { get; private set; }
        public static event Action<int> SceneLoaded;
        public static event Action FrameEnd;
        public static event Action Resetting;
        // The collider that rays hit, as the physics engine would find it under them; null: nothing.
        public static Collider RayHit { get; set; }

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>
        /// The scene is built at once, before this call returns, and SceneLoaded is raised inside
        /// it. Unity's SceneManager.LoadScene finishes the load in the next frame instead.
        /// </summary>
        public static void LoadScene(int buildIndex) => Load(buildIndex);

        internal static AsyncOperation LoadAsync(int buildIndex)
        {
            var op = new AsyncOperation();
            loads.Add((buildIndex, op));
            return op;
        }

        // Destroys every object not kept by DontDestroyOnLoad, then builds the scene.
        static void Load(int index)
        {
            if (!scenes.TryGetValue(index, out var build))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded: no builder is registered for it");
                return;
            }
            foreach (var g in all.ToArray())
                if (!g.destroyed && !g.asset && !g.kept && g.tr.par is null) DestroyNow(g);
            all.RemoveAll(g => g.destroyed);
            ActiveSceneIndex = index;
            try { build(); }
            catch (Exception e) { Debug.LogError(e); }
            SceneLoaded?.Invoke(index);
        }

        public static List<GameObject> RootObjects()
        {
            var roots = new List<GameObject>();
            foreach (var g in all) if (!g.destroyed && !g.asset && g.tr.par is null) roots.Add(g);
            return roots;
        }

        public static void Step(float deltaTime)
        {
            FrameCount++;
            Time.Advance(deltaTime);
            if (loads.Count > 0)
            {
                var pending = loads.ToArray();
                loads.Clear();
                foreach (var (index, op) in pending) { Load(index); op.done = true; }
            }
            for (int pass = 0; pass < 10 && StartPass(); pass++) { }
            // FixedUpdate runs exactly once per Step, whatever deltaTime is. Unity instead runs it
            // on its fixed timestep, so a frame may have none, one or several calls. For example,
            // Step(0.1f) gives one FixedUpdate here, where Unity with a 0.02 s timestep would give
            // about five.
            Send("FixedUpdate");
            Send("Update");
            RunCoroutines();
            Send("LateUpdate");
            if (FrameEnd != null)
                foreach (Action a in FrameEnd.GetInvocationList())
                    try { a(); } catch (Exception e) { Debug.LogError(e); }
            for (int pass = 0; pass < 10 && doomed.Count > 0; pass++)
            {
                var list = doomed.ToArray();
                doomed.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            all.RemoveAll(g => g.destroyed);
        }

        public static void Reset(string persistentDataPath)
        {
            foreach (var g in all) Kill(g, false);
            foreach (var o in Resources.cache.Values) o.destroyed = true;
            all.Clear();
            routines.Clear();
            doomed.Clear();
            loads.Clear();
            Resources.cache.Clear();
            Resources.missing.Clear();
            Time.Reset();
            FrameCount = 0;
            ActiveSceneIndex = -1;
            RayHit = null;
            Application.SetPath(persistentDataPath);
            PlayerPrefs.Load();
            Resetting?.Invoke();
        }

        // Start for each enabled, active behaviour not started yet; true when any was started.
        static bool StartPass()
        {
            bool any = false;
            foreach (var g in all.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var c in g.comps.ToArray())
                {
                    if (c is not MonoBehaviour mb || mb.started || !mb.on || mb.destroyed || Doomed(mb)) continue;
                    mb.started = true;
                    any = true;
                    if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            }
            return any;
        }

        static bool Doomed(Component c)
        {
            if (c.doomed) return true;
            for (var t = c.go.tr; t is not null; t = t.par) if (t.go.doomed) return true;
            return false;
        }

        static void Send(string message)
        {
            foreach (var g in all.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour mb && mb.started && mb.on && !mb.destroyed && Method(mb.GetType(), message) != null) Call(mb, message);
            }
        }

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        // Runs a message found by name; an exception is logged and the frame goes on.
        internal static object Call(MonoBehaviour mb, string message)
        {
            var m = Method(mb.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogError(e); }
            return null;
        }

        // Walks the object and its children: Awake, OnEnable and OnDisable as their state asks.
        internal static void Refresh(GameObject g)
        {
            if (g is null || g.destroyed) return;
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) mb.Sync();
            foreach (var ch in g.tr.children.ToArray()) Refresh(ch.go);
        }

        internal static Component NewComponent(GameObject g, Type t, bool attach = true)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = g;
            if (attach) g.comps.Add(c);
            return c;
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                Kill(g, true);
                g.tr.par?.children.Remove(g.tr);
                g.tr.par = null;
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb) Bye(mb);
                c.destroyed = true;
                c.go?.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject g, bool messages)
        {
            if (messages) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Bye(mb);
            foreach (var ch in g.tr.children.ToArray()) Kill(ch.go, messages);
            g.destroyed = true;
            foreach (var c in g.comps) c.destroyed = true;
        }

        static void Bye(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.on) { mb.on = false; Call(mb, "OnDisable"); }
            StopAll(mb);
            if (mb.awoken) Call(mb, "OnDestroy");
        }

        // Runs the routine up to its first yield, as the engine does.
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null"); return null; }
            if (mb.destroyed || mb.go is null || !mb.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, routine = routine };
            c.stack.Push(routine);
            routines.Add(c);
            Run(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (var c in routines) if (ReferenceEquals(c.owner, mb)) c.done = true;
        }

        static void RunCoroutines()
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c)) c.done = true;
                else if (c.frame < FrameCount && Ready(c, false)) Run(c);
            }
            routines.RemoveAll(c => c.done);
        }

        static bool Alive(Coroutine c) => !c.owner.destroyed && c.owner.go.activeInHierarchy;

        static void Run(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    // A coroutine waiting for this one goes on at once.
                    foreach (var p in routines.ToArray()) if (!p.done && p.wait == c && Alive(p)) Run(p);
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.frame = FrameCount;
                if (y is WaitForSeconds w) c.until = Time.now + w.seconds;
                if (!Ready(c, true)) return;
            }
        }

        // Whether the coroutine may go on; at the yield itself only the waits already over let it go on.
        static bool Ready(Coroutine c, bool atYield)
        {
            try
            {
                switch (c.wait)
                {
                    case Coroutine k: return k.done;
                    case AsyncOperation op: return op.isDone;
                    case WaitWhile w: return !w.predicate();
                    case WaitUntil w: return w.predicate();
                    case WaitForSeconds _: return !atYield && Time.now >= c.until - 1e-6;
                    default: return !atYield;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                c.done = true;
                return false;
            }
        }
    }
}
