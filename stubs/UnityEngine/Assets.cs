// Stand-in for the Unity engine (Resources, Instantiate and serialized-field placeholders); it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        // Paths a test leaves out of the build: Load gives null for them, as the engine does for a path it lacks.
        internal static readonly HashSet<string> missing = new HashSet<string>();

        // A component type gives a prefab template (an asset: no messages, not in the scene) holding
        // it; an asset type gives a blank asset. Both are named after the path's last part and kept.
        // One path is one prefab, whether it is asked for as a GameObject or as a component of it.
        public static T Load<T>(string path) where T : Object
        {
            if (path == null || missing.Contains(path)) return null;
            Type t = Engine.Concrete(typeof(T));
            if (t == null) return null;
            bool prefab = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
            var key = (path, prefab ? typeof(GameObject) : typeof(T));
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (!cache.TryGetValue(key, out var found) || !found)
                cache[key] = found = prefab ? new GameObject(name, typeof(Transform), true) : Engine.Asset(t, name);
            if (!prefab || t == typeof(GameObject)) return (T)found;
            var g = (GameObject)found;
            return (T)(object)(g.Get(t) ?? g.Add(t, 0));
        }

        public static Object Load(string path) => null;
        // What the host has put in the folder (loaded from under it), as the build's folder holds it.
        public static Object[] LoadAll(string path)
        {
            var all = new List<Object>();
            foreach (var k in cache) if (k.Key.Item1.StartsWith(path + "/") && k.Value) all.Add(k.Value);
            return all.ToArray();
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
    }

    public static partial class Engine
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        static readonly Type[] coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
        static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<Type, List<FieldInfo>> copied = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The fields the engine serializes: public or [SerializeField], not [NonSerialized], static or readonly.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (serialized.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) list.Add(f);
            return serialized[type] = list;
        }

        // An instance made with the parameterless constructor, or without any when there is none.
        internal static object New(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static Object Asset(Type t, string name)
        {
            var o = (Object)New(t);
            o.name = name;
            return o;
        }

        // The type itself, or for an abstract engine type the first concrete engine type derived from it.
        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            if (concrete.TryGetValue(t, out var c)) return c;
            if (t.Assembly == engineAssembly)
                foreach (var x in engineAssembly.GetTypes())
                    if (!x.IsAbstract && t.IsAssignableFrom(x) && (c == null || string.CompareOrdinal(x.Name, c.Name) < 0)) c = x;
            return concrete[t] = c;
        }

        // Gives each null serialized field the blank an unassigned field has in the engine.
        internal static void Fill(object target, GameObject owner, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.FieldType.IsValueType || f.GetValue(target) != null) continue;
                var v = Blank(f.FieldType, f.Name, owner, depth);
                if (v != null) f.SetValue(target, v);
            }
        }

        static object Blank(Type t, string name, GameObject owner, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t))
            {
                var ct = t.Assembly == engineAssembly ? Concrete(t) : null;
                // A scene cannot hold an asset bundle: such a field stays None until the code sets it.
                if (ct == null || ct == typeof(AssetBundle)) return null;
                if (!typeof(Component).IsAssignableFrom(ct) && ct != typeof(GameObject)) return Asset(ct, name);
                if (owner is null || depth > 4) return null;
                bool isTransform = typeof(Transform).IsAssignableFrom(ct);
                var child = new GameObject(name, isTransform ? ct : typeof(Transform), false);
                child.tr.SetParent(owner.tr, false);
                if (ct == typeof(GameObject)) return child;
                return isTransform ? child.tr : child.Add(ct, depth + 1);
            }
            if (t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && depth < 8)
            {
                var o = New(t);
                Fill(o, owner, depth + 1);
                return o;
            }
            return null;
        }

        // Clones the object with its children and components; references into the original's
        // hierarchy point into the clone. A clone is active and gets Awake and OnEnable at once.
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            original.ThrowIfDestroyed();
            if (original is not GameObject && original is not Component)
            {
                var a = original.CloneAsset();
                a.name = original.name + "(Clone)";
                return a;
            }
            var src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(src, map, true);
            root.name = src.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            root.asset = false;
            if (parent is not null) root.tr.SetParent(parent, false);
            else
            {
                root.tr.position = place ? position : src.tr.position;
                root.tr.rotation = place ? rotation : src.tr.rotation;
                Refresh(root);
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<object, object> map, bool root)
        {
            var g = new GameObject(s.name, s.tr.GetType(), root) { self = s.self, tag = s.tag };
            map[s] = g;
            map[s.tr] = g.tr;
            g.tr.localPosition = s.tr.localPosition;
            g.tr.localRotation = s.tr.localRotation;
            g.tr.localScale = s.tr.localScale;
            foreach (var c in s.comps)
                if (c != s.tr && !c.destroyed) map[c] = NewComponent(g, c.GetType());
            foreach (var ch in s.tr.children)
            {
                if (ch.go.destroyed) continue;
                var cg = CopyTree(ch.go, map, false);
                cg.tr.par = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (!copied.TryGetValue(from.GetType(), out var fields))
            {
                fields = new List<FieldInfo>();
                for (var t = from.GetType(); Array.IndexOf(coreTypes, t) < 0; t = t.BaseType)
                    fields.AddRange(t.GetFields(Declared));
                copied[from.GetType()] = fields;
            }
            foreach (var f in fields) f.SetValue(to, Remap(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
        }

        // Objects of the original's hierarchy become their clones; arrays and lists are copied;
        // the engine's own helper objects (such as a button's click event) are copied too, without
        // what they hold only at run time (listeners added by code).
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v is null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            var t = v.GetType();
            if (v is Object || v is string || v is Delegate || t.IsValueType) return v;
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                if (a.Rank == 1 && !t.GetElementType().IsValueType)
                    for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(Remap(x, map));
                return l;
            }
            if (t.Assembly != engineAssembly || !t.IsClass) return v;
            var copy = memberwiseClone.Invoke(v, null);
            map[v] = copy;
            for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (var f in b.GetFields(Declared))
                    f.SetValue(copy, !f.IsNotSerialized ? Remap(f.GetValue(v), map)
                        : f.FieldType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(f.FieldType) : null);
            return copy;
        }
    }
}
