// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Coroutines and the things they yield; the frame loop (Headless.Engine) resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines run here as a stack of enumerators. Advance steps the top one to its next yield,
    /// pushes a yielded IEnumerator, pops a finished one, and records what the yield waits for.
    /// Before the next Advance, that wait is checked by Ready in the regular pass, or by the engine
    /// in its end-of-frame pass. An exception thrown by the routine is reported to Headless.Engine
    /// and stops the coroutine.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A yield that keeps its coroutine waiting while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Routine, Custom }

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal Wait m_wait;
        internal int m_frame;
        internal float m_until;
        internal Coroutine m_waitFor;
        internal CustomYieldInstruction m_custom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        internal void Stop() { m_done = true; m_stack.Clear(); }

        /// <summary>Is it time to resume, in the regular (after Update) pass?</summary>
        internal bool Ready
        {
            get
            {
                switch (m_wait)
                {
                    case Wait.NextFrame: return m_frame < Time.frameCount;
                    case Wait.Seconds: return m_frame < Time.frameCount && Time.time >= m_until;
                    case Wait.Routine: return m_waitFor.m_done;
                    case Wait.Custom: return m_frame < Time.frameCount && !m_custom.keepWaiting;
                    default: return false;
                }
            }
        }

        /// <summary>Runs the routine (and routines it yields) up to its next wait.</summary>
        internal void Advance()
        {
            m_wait = Wait.None;
            while (!m_done)
            {
                if (m_stack.Count == 0) { m_done = true; return; }
                IEnumerator top = m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Headless.Engine.Report(e);
                    Stop();
                    return;
                }
                if (m_done) return;
                if (!moved) { m_stack.Pop(); continue; }
                object y = top.Current;
                m_frame = Time.frameCount;
                if (y == null) { m_wait = Wait.NextFrame; return; }
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) { m_wait = Wait.Seconds; m_until = Time.time + ws.m_Seconds; return; }
                if (y is WaitForEndOfFrame) { m_wait = Wait.EndOfFrame; return; }
                Coroutine co = y as Coroutine;
                if (co != null)
                {
                    if (co.m_done) continue;
                    m_wait = Wait.Routine; m_waitFor = co; return;
                }
                CustomYieldInstruction cy = y as CustomYieldInstruction;
                if (cy != null)
                {
                    if (!cy.keepWaiting) continue;
                    m_wait = Wait.Custom; m_custom = cy; return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { m_stack.Push(nested); continue; }
                m_wait = Wait.NextFrame;
                return;
            }
        }
    }
}
