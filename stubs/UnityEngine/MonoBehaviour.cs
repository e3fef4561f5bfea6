// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// MonoBehaviour: the game's scripts; the engine sends them messages and runs their coroutines and Invoke timers.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Relays Awake, OnEnable and OnDisable through Headless.Engine.Send as the active state and
    /// the enabled flag change, sending OnEnable and OnDisable at most once in turn. Coroutines and
    /// Invoke timers are handed to Headless.Engine. Coroutines stop on deactivation or destruction,
    /// and timers are cancelled only on destruction.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_enableSent;

        internal override void OnHierarchyActiveChanged(bool active)
        {
            if (active)
            {
                if (!m_awoken)
                {
                    m_awoken = true;
                    Headless.Engine.Send(this, "Awake");
                    if (m_destroyed || m_gameObject == null || !m_gameObject.m_activeInHierarchy) return;
                }
                if (enabled) SendEnable();
            }
            else
            {
                SendDisable();
                StopAllCoroutines();
            }
        }

        internal override void OnEnabledChanged()
        {
            if (!m_awoken || m_destroyed || m_gameObject == null || !m_gameObject.m_activeInHierarchy) return;
            if (enabled) SendEnable(); else SendDisable();
        }

        internal void SendEnable()
        {
            if (m_enableSent) return;
            m_enableSent = true;
            Headless.Engine.Send(this, "OnEnable");
        }

        internal void SendDisable()
        {
            if (!m_enableSent) return;
            m_enableSent = false;
            Headless.Engine.Send(this, "OnDisable");
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Headless.Engine.AddCoroutine(co);
            co.Advance();
            return co;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Headless.Engine.CallByName(this, methodName, value);
            IEnumerator e = r as IEnumerator;
            if (e == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine(e);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine) { Headless.Engine.StopCoroutines(this, routine, null); }

        public void StopCoroutine(string methodName) { Headless.Engine.StopCoroutines(this, null, methodName); }

        public void StopAllCoroutines() { Headless.Engine.StopCoroutines(this, null, null); }

        // ---- Invoke timers ----

        public void Invoke(string methodName, float time) { Headless.Engine.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Headless.Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { Headless.Engine.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { Headless.Engine.CancelInvokes(this, methodName); }

        public static void print(object message) { Debug.Log(message); }

        internal override void OnDestroyed()
        {
            if (m_gameObject != null && !m_gameObject.m_destroyed) SendDisable();
            StopAllCoroutines();
            CancelInvoke();
            base.OnDestroyed();
        }
    }
}
