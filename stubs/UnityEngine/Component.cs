// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Component and Behaviour: what a GameObject holds.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Component and Behaviour pass their lookups, tag and messages to the owning GameObject, and
    /// their name too when there is one; setting enabled to a new value calls OnEnabledChanged, and
    /// destroying a component leaves its cleanup to Headless.Engine.DestroyComponent.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_isAsset;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }

        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }

        /// <summary>The owning object became active or inactive in the hierarchy.</summary>
        internal virtual void OnHierarchyActiveChanged(bool active) { }

        internal override void OnDestroyed() { Headless.Engine.DestroyComponent(this); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }

        internal virtual void OnEnabledChanged() { }
    }
}
