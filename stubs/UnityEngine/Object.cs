// Stand-in for the engine's base object: names, null-on-destroy comparison, Instantiate (copies the object tree and
// the components' serialised fields), Destroy at the end of the frame, DontDestroyOnLoad and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects count as null once destroyed. Instantiate copies a GameObject tree, maps each source
    /// object to its copy, and then copies the components' fields, sending references that point
    /// into the tree to the copies.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum Space { World = 0, Self = 1 }

    public class Object
    {
        string m_name = "";
        internal bool destroyed;
        public HideFlags hideFlags;
        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) EngineHost.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).Cast<Object>().FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return EngineHost.FindAll(type, false); }

        public static Object Instantiate(Object original) { return Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

        static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null) { Object o = (Object)original.MemberwiseClone(); o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, null, map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";
            if (pos.HasValue) copy.transform.position = pos.Value;
            if (rot.HasValue) copy.transform.rotation = rot.Value;
            EngineHost.AddToScene(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.m_activeSelf = src.m_activeSelf;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.parentT = parent;
            if (parent != null) parent.children.Add(t);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (Component c in src.components)
                if (!(c is Transform)) { Component n = go.AddComponentRaw(c.GetType()); map[c] = n; }
            foreach (Transform ch in st.children) CopyTree(ch.gameObject, t, map);
            return go;
        }

        static readonly Assembly engineAsm = typeof(Object).Assembly;
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour) ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
            for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == engineAsm || Serialized(f))
                        f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        // A new script's serialised strings, arrays and lists start empty, not null, and its serialisable class values
        // (also inside arrays) are made, as the engine's serialiser leaves them.
        internal static void SerializedDefaults(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != engineAsm; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(c);
                    if (v == null)
                    {
                        if (ft == typeof(string)) f.SetValue(c, "");
                        else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                        else if (PlainSerializable(ft)) f.SetValue(c, Activator.CreateInstance(ft));
                    }
                    else if (ft.IsArray && PlainSerializable(ft.GetElementType()))
                    {
                        Array a = (Array)v;
                        for (int i = 0; i < a.Length; i++)
                            if (a.GetValue(i) == null) a.SetValue(Activator.CreateInstance(ft.GetElementType()), i);
                    }
                }
        }

        static bool PlainSerializable(Type t)
        {
            return t.IsClass && t.IsSerializable && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null;
        }

        // The engine keeps public and [SerializeField] fields of the types it can serialise; the rest start afresh.
        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField")) return false;
            Type ft = f.FieldType;
            if (ft.IsArray) ft = ft.GetElementType();
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) ft = ft.GetGenericArguments()[0];
            // Any value type passes this check, so a struct without [Serializable] is copied here,
            // whereas Unity's serialiser leaves such a struct out.
            return ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft)
                || (ft.IsSerializable && !ft.IsArray && !(ft.Namespace ?? "").StartsWith("System"));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object; Object m;
            if (o != null) return map.TryGetValue(o, out m) ? m : o;
            Array a = v as Array;
            if (a != null) { a = (Array)a.Clone(); for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i); return a; }
            if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in (IList)v) l.Add(Remap(e, map));
                return l;
            }
            return v;
        }
    }
}
