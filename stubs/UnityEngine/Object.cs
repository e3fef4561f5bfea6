// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Object: the base of everything the engine owns; compares equal to null once destroyed.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Gives each object a process-wide rising id and treats a destroyed object as null in ==, !=
    /// and bool tests. Destruction, cloning and scene queries are handed to Headless.Engine and
    /// Cloner.
    /// </summary>
    public class Object
    {
        static int s_nextId;
        int m_id = Interlocked.Increment(ref s_nextId);
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int GetInstanceID() { return m_id; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }

        public override int GetHashCode() { return m_id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- lifetime ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Headless.Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Headless.Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.m_keepOnLoad = true;
        }

        /// <summary>Called once when the object is destroyed (components send OnDisable/OnDestroy here).</summary>
        internal virtual void OnDestroyed() { }

        // ---- cloning ----

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, position, rotation);
        }

        /// <summary>Copy of a plain asset (Material, Sprite...): same field values, a new identity.</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_id = Interlocked.Increment(ref s_nextId);
            return copy;
        }

        // ---- queries over the live scene ----

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Headless.Engine.LiveObjects(type)) return o;
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Headless.Engine.LiveObjects(type)).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Headless.Engine.LiveObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
