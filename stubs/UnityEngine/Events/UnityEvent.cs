// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// UnityEvent: listeners added at run time that Invoke really calls, in the order added, after the persistent calls (the
// inspector's: a target's public method by name), which a copy of the target's object keeps, pointing at the copy.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_listeners = new List<Delegate>();
        internal readonly List<KeyValuePair<Object, string>> m_persistent = new List<KeyValuePair<Object, string>>();

        public void RemoveAllListeners() { m_listeners.Clear(); }

        internal void Add(Delegate d) { if (d != null) m_listeners.Add(d); }
        internal void Remove(Delegate d) { int i = m_listeners.LastIndexOf(d); if (i >= 0) m_listeners.RemoveAt(i); }
        internal Delegate[] Snapshot() { return m_listeners.ToArray(); }

        /// <summary>A new event (no run-time listeners) with these persistent calls, their targets mapped.</summary>
        internal UnityEventBase Copy(Func<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (KeyValuePair<Object, string> p in m_persistent) copy.m_persistent.Add(new KeyValuePair<Object, string>(map(p.Key), p.Value));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke()
        {
            foreach (KeyValuePair<Object, string> p in m_persistent.ToArray())
                if (!Object.IsNull(p.Key)) p.Key.GetType().GetMethod(p.Value, Type.EmptyTypes).Invoke(p.Key, null);
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
