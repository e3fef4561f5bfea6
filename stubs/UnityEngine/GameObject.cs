// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// GameObject: a named node holding components; activation drives Awake/OnEnable/OnDisable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        Transform m_transform;
        bool m_activeSelf = true;
        internal bool m_activeInHierarchy;
        internal bool m_isAsset;
        internal bool m_keepOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_isAsset = Headless.Engine.MakingAssets;
            m_transform = new Transform0();
            Attach(m_transform);
            m_activeInHierarchy = !m_isAsset;
            if (!m_isAsset) Headless.Engine.Register(this);
            if (components != null) foreach (Type t in components) AddComponent(t);
        }

        // a Transform made by the engine itself
        sealed class Transform0 : Transform { }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeInHierarchy && !m_destroyed; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshActive();
        }

        /// <summary>Recomputes activeInHierarchy here and below; sends Awake/OnEnable or OnDisable where it changed.</summary>
        internal void RefreshActive()
        {
            if (m_destroyed) return;
            Transform p = m_transform.m_parent;
            bool now = !m_isAsset && m_activeSelf && (p == null || p.gameObject.m_activeInHierarchy);
            if (now == m_activeInHierarchy) return;
            m_activeInHierarchy = now;
            foreach (Component c in m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                if (now != m_activeInHierarchy) break;   // a message changed activity again
                c.OnHierarchyActiveChanged(now);
            }
            foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.RefreshActive();
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            c.m_isAsset = m_isAsset;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_transform;
            }
            if ((typeof(EventSystems.UIBehaviour).IsAssignableFrom(componentType) || componentType == typeof(Canvas)) && !(m_transform is RectTransform))
                ReplaceTransform(new RectTransform());   // UI components live on rectangles
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (!m_isAsset)
            {
                Headless.Engine.Register(c);
                if (m_activeInHierarchy) c.OnHierarchyActiveChanged(true);
            }
            return c;
        }

        void ReplaceTransform(Transform t)
        {
            Transform old = m_transform;
            old.CopyTo(t);
            t.m_parent = old.m_parent;
            if (t.m_parent != null) t.m_parent.m_children[t.m_parent.m_children.IndexOf(old)] = t;
            t.m_children.AddRange(old.m_children);
            foreach (Transform c in t.m_children) c.m_parent = t;
            old.m_children.Clear();
            old.m_destroyed = true;
            m_components[m_components.IndexOf(old)] = t;
            t.m_gameObject = this;
            t.m_isAsset = m_isAsset;
            m_transform = t;
        }

        internal void AdoptTransform(Transform t) { if (!(m_transform is RectTransform) && t is RectTransform) ReplaceTransform(new RectTransform()); }

        // ---- component queries ----

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> l = new List<T>();
            foreach (Component c in m_components) if (!c.m_destroyed && c is T) l.Add((T)(object)c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> into)
        {
            // Only the object's own activeSelf is checked here. So when includeInactive is false,
            // a search that starts under an inactive parent still collects components. Unity only
            // collects from objects that are active in the hierarchy.
            if (!includeInactive && !go.m_activeSelf) return;
            foreach (Component c in go.m_components) if (!c.m_destroyed && c is T) into.Add((T)(object)c);
            foreach (Transform t in go.m_transform.m_children) Collect(t.gameObject, includeInactive, into);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.gameObject.activeInHierarchy && !m_isAsset) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Headless.Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- scene lookups ----

        /// <summary>Finds an active GameObject by name, or by a path "parent/child" ("/root/child" for a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Headless.Engine.LiveGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_parent;
                    ok = t != null && t.gameObject.name == parts[i];
                }
                if (ok && rooted && t.m_parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Here only a Sphere or a Cube gets a collider, and the mesh is empty. Unity gives
            // every primitive a collider, its built-in shape mesh and a default material.
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().mesh = new Mesh();
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            return go;
        }

        internal override void OnDestroyed() { Headless.Engine.DestroyGameObject(this); }
    }
}
