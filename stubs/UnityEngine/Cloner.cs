// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Instantiate: copies a GameObject with its children, components and serialized field values; references
// into the copied hierarchy point at the copies. The copy then wakes up (Awake/OnEnable) in the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = go ?? comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone;
            bool was = Headless.Engine.MakingAssets;
            Headless.Engine.MakingAssets = true;
            try { clone = CopyTree(src, null, map, pairs); }
            finally { Headless.Engine.MakingAssets = was; }
            clone.name = src.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (!was) Activate(clone);
            return go != null ? (Object)clone : map[comp];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            dst.AdoptTransform(src.transform);
            src.transform.CopyTo(dst.transform);
            map[src.transform] = dst.transform;
            dst.layer = src.layer;
            dst.tag = src.tag;
            if (!src.activeSelf) dst.SetActive(false);
            if (parent != null)
            {
                dst.transform.m_parent = parent;
                parent.m_children.Add(dst.transform);
            }
            foreach (Component c in src.m_components.ToArray())
            {
                if (c.m_destroyed || c is Transform) continue;
                Component d = dst.AddComponent(c.GetType());
                if (d == null) continue;
                Behaviour sb = c as Behaviour;
                if (sb != null) ((Behaviour)d).enabled = sb.enabled;
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.transform.m_children.ToArray())
                CopyTree(child.gameObject, dst.transform, map, pairs);
            return dst;
        }

        /// <summary>Turns a copied (asset-like) tree into scene objects and wakes it up.</summary>
        internal static void Activate(GameObject root)
        {
            MakeLive(root);
            root.RefreshActive();
        }

        static void MakeLive(GameObject go)
        {
            go.m_isAsset = false;
            Headless.Engine.Register(go);
            foreach (Component c in go.m_components)
            {
                c.m_isAsset = false;
                Headless.Engine.Register(c);
            }
            foreach (Transform t in go.transform.m_children) MakeLive(t.gameObject);
        }

        // ---- serialized fields ----

        /// <summary>Fields the engine keeps for a script: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    yield return f;
                }
            }
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v;
                if (TryCopy(f.GetValue(src), f.FieldType, map, 0, out v)) f.SetValue(dst, v);
            }
        }

        static bool TryCopy(object value, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = null;
            // A null field of reference type, including a [Serializable] class, is copied here as
            // null. Unity's serializer does not keep null for such classes and gives the copy a
            // fresh instance instead.
            if (value == null) return declared.IsClass || declared.IsInterface;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) { result = value; return true; }
            Object o = value as Object;
            if (o != null)
            {
                Object m;
                result = map.TryGetValue(o, out m) ? m : o;
                return true;
            }
            if (value is Events.UnityEventBase) { result = ((Events.UnityEventBase)value).Copy(x => { Object m; return map.TryGetValue(x, out m) ? m : x; }); return true; }
            if (depth > 7) return false;
            if (t.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    if (!TryCopy(a.GetValue(i), t.GetElementType(), map, depth + 1, out e)) return false;
                    copy.SetValue(e, i);
                }
                result = copy; return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)value, copy = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object item in l)
                {
                    object e;
                    if (!TryCopy(item, et, map, depth + 1, out e)) return false;
                    copy.Add(e);
                }
                result = copy; return true;
            }
            // The struct is copied as one whole value, so Object references inside it still point
            // at the originals and not at their copies in the cloned hierarchy. Unity's
            // Instantiate remaps those references.
            if (t.IsValueType && (t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false))) { result = value; return true; }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                        object fv;
                        if (TryCopy(f.GetValue(value), f.FieldType, map, depth + 1, out fv)) f.SetValue(copy, fv);
                    }
                result = copy; return true;
            }
            return false;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return o.GetInstanceID(); }
        }
    }
}
