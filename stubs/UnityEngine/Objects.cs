// Stand-in for the Unity engine (objects, game objects, components, behaviours, coroutines); it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        internal string m_Name = "";
        internal bool destroyed, doomed;

        public string name
        {
            get => this is Component c && c.go is not null ? c.go.m_Name : m_Name;
            set { if (this is Component c && c.go is not null) c.go.m_Name = value; else m_Name = value; }
        }

        static bool IsNull(Object o) => o is null || o.destroyed;

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal void ThrowIfDestroyed()
        {
            if (destroyed) throw new MissingReferenceException($"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.");
        }

        internal Object CloneAsset() => (Object)MemberwiseClone();

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            obj.doomed = true;
            Engine.doomed.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, position, rotation);

        // Only a root object is kept, as in the engine.
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (IsNull(g)) return;
            if (g.tr.par is not null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else g.kept = true;
        }

        // Active objects of the loaded scene and the kept ones; prefab templates are not searched.
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in Engine.all)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (g is T t) return t;
                foreach (var c in g.comps) if (c is T ct && !c.destroyed) return ct;
            }
            return null;
        }
    }

    public sealed partial class GameObject
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool self = true, asset, kept;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, typeof(Transform), false) { }

        internal GameObject(string name, Type transformType, bool asset)
        {
            this.name = name;
            this.asset = asset;
            tr = (Transform)Engine.NewComponent(this, transformType);
            Engine.all.Add(this);
        }

        public Transform transform { get { ThrowIfDestroyed(); return tr; } }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here and null becomes Untagged, where Unity throws on
        /// setting a tag that is not defined; CompareTag with an undefined tag just gives false
        /// here.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => self;
        public bool active { get => self; set => SetActive(value); }
        /// <summary>
        /// Internal in this stub, while Unity's activeInHierarchy is public.
        /// </summary>
        internal bool activeInHierarchy => self && !asset && (tr.par is null || tr.par.go.activeInHierarchy);
        // Active as a search counts it: a prefab template's own active state.
        internal bool activeChain => self && (tr.par is null || tr.par.go.activeChain);

        public void SetActive(bool value)
        {
            ThrowIfDestroyed();
            if (self == value) return;
            self = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T), 0);

        internal Component Add(Type t, int depth)
        {
            ThrowIfDestroyed();
            if (typeof(Transform).IsAssignableFrom(t))
            {
                // One transform per object: a more derived one (a RectTransform) replaces the plain one.
                if (t != tr.GetType() && tr.GetType().IsAssignableFrom(t))
                {
                    var n = (Transform)Engine.NewComponent(this, t, false);
                    tr.MoveTo(n);
                    comps[comps.IndexOf(tr)] = n;
                    tr.destroyed = true;
                    tr = n;
                }
                return tr;
            }
            if (t.IsAbstract) { Debug.LogError("Cannot add component of abstract type " + t.Name); return null; }
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.type != null && Get(r.type) == null) Add(r.type, depth);
            var c = Engine.NewComponent(this, t);
            Engine.Fill(c, this, depth);
            if (c is MonoBehaviour mb) mb.Sync();
            return c;
        }

        internal Component Get(Type t)
        {
            foreach (var c in comps) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            ThrowIfDestroyed();
            foreach (var c in comps) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            ThrowIfDestroyed();
            var list = new List<T>();
            foreach (var c in comps) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        // Self first, then the children depth-first; active objects only.
        public T GetComponentInChildren<T>()
        {
            ThrowIfDestroyed();
            return activeChain ? InChildren<T>(this) : default;
        }

        static T InChildren<T>(GameObject g)
        {
            foreach (var c in g.comps) if (c is T t && !c.destroyed) return t;
            foreach (var ch in g.tr.children)
            {
                if (!ch.go.self) continue;
                var r = InChildren<T>(ch.go);
                if (r != null) return r;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            ThrowIfDestroyed();
            for (var t = tr; t is not null; t = t.par)
                if (t.go.activeChain)
                    foreach (var c in t.go.comps) if (c is T r && !c.destroyed) return r;
            return default;
        }

        // An active object by name, or by a path "a/b/c" from a root object.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool path = name.Contains('/');
            string[] parts = name.Trim('/').Split('/');
            foreach (var g in Engine.all)
            {
                if (g.destroyed || g.m_Name != parts[0] || !g.activeInHierarchy || path && g.tr.par is not null) continue;
                var t = g.tr;
                for (int i = 1; i < parts.Length && t is not null; i++)
                    t = t.children.Find(c => c.go.self && c.go.m_Name == parts[i]);
                if (t is not null) return t.go;
            }
            return null;
        }
    }

    public partial class Component
    {
        internal GameObject go;

        public GameObject gameObject { get { ThrowIfDestroyed(); return go; } }
        public Transform transform { get { ThrowIfDestroyed(); return go?.tr; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public partial class Behaviour
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) mb.Sync();
            }
        }
    }

    public partial class MonoBehaviour
    {
        internal bool awoken, on, started;

        // Brings the messages up to date with the object's state: Awake the first time the object
        // is active, then OnEnable or OnDisable; coroutines end when the object goes inactive.
        internal void Sync()
        {
            if (destroyed || go is null) return;
            bool act = go.activeInHierarchy;
            if (act && !awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
                if (destroyed) return;
                act = go.activeInHierarchy;
            }
            bool want = act && m_Enabled;
            if (want && !on) { on = true; Engine.Call(this, "OnEnable"); }
            else if (!want && on) { on = false; Engine.Call(this, "OnDisable"); }
            if (!go.activeInHierarchy) Engine.StopAll(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine)
        {
            // Only the IEnumerator form exists here and there is no StopAllCoroutines; Unity also
            // stops a coroutine by its Coroutine handle or by method name.
            foreach (var c in Engine.routines) if (ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitWhile
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public class AsyncOperation
    {
        internal bool done;
        internal Func<bool> poll;

        internal AsyncOperation() { }

        public bool isDone => done || poll != null && poll();
        public float progress => isDone ? 1 : 0;
    }

    public sealed class MissingReferenceException : Exception
    {
        internal MissingReferenceException(string message) : base(message) { }
    }

    /// <summary>
    /// These marker attributes do nothing in this stub; in Unity they steer serialization, the
    /// Inspector and running in edit mode.
    /// </summary>
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class ImageEffectAllowedInSceneView : Attribute { }

    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here; Unity's RangeAttribute keeps them in public min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here; Unity's TooltipAttribute keeps it in a public tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        /// <summary>
        /// Takes a single type here; Unity's RequireComponent also has constructors that take two
        /// or three.
        /// </summary>
        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is loaded at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.LoadAsync(sceneBuildIndex);
    }
}
