/*
 * Runs a named queue of values through one handler on a pool of background threads that
 * WorkerModel manages. Enqueue wraps each value in an Entry stamped with the time it was queued,
 * pushes it onto a concurrent queue and releases the shared semaphore once. Each pool thread runs
 * OnProcess, which waits on that semaphore, dequeues one entry and calls the handler. When the
 * optional unique set exists, a value stays in it from Enqueue until a thread dequeues it, so an
 * equal value is refused in the meantime. Queue wait time and the processed count feed the
 * statistics kept in the base class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    public sealed class Worker<TValue> : WorkerModel
    {
        #region Nested Types

        /// <summary>
        /// Queue item pairing a value with the UTC ticks at which it was created; equality and
        /// hashing go to the value, so an entry compares like the value it carries.
        /// </summary>
        internal class Entry : IEquatable<Entry>
        {
            #region Constructor

            /// <summary>
            /// Leaves ticks at zero, which IsEmpty reports; OnProcess uses such an instance as a
            /// placeholder, so logging can tell that no item has been dequeued yet.
            /// </summary>
            public Entry() { }
            public Entry(TValue value)
            {
                Value = value;
                ticks = DateTime.UtcNow.Ticks;
            }

            #endregion

            #region Variables

            private readonly long ticks;
            public readonly TValue Value;

            #endregion

            #region Properties

            /// <summary>
            /// How long the entry has waited: created at 1,000,000 ticks and read at 1,500,000
            /// gives 500,000 ticks, which is 50 ms.
            /// </summary>
            public long DurationTicks { get { return (DateTime.UtcNow.Ticks - ticks); } }
            public bool IsEmpty { get { return (ticks == 0); } }

            #endregion

            #region Public methods

            public override bool Equals(object obj) { return (obj != null && Equals((Entry)obj)); }
            public bool Equals(Entry other) { return ((TValue)Value).Equals(other.Value); }
            public override int GetHashCode() { return ReferenceEquals(Value, null) ? base.GetHashCode() : ((TValue)Value).GetHashCode(); }
            public override string ToString() { return ReferenceEquals(Value, null) ? "null" : ((TValue)Value).ToString(); }

            #endregion
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Passing unique true creates the set that Enqueue checks to refuse values already
        /// waiting; the queue is also put in CacheUtil under 'fw-worker_' plus the name, the same
        /// key that Close removes.
        /// </summary>
        internal Worker(string name, Action<TValue> handler, int defaultThreads, bool unique, TimeSpan timeout)
            : base(name, defaultThreads, timeout)
        {
            if ((this.handler = handler) == null) throw new ArgumentNullException("handler");
            queue = new ConcurrentQueue<Entry>();
            queueUnique = unique ? new HashSet<TValue>() : null;
            CacheUtil.Add("fw-worker_" + this.name, queue);
        }

        #endregion

        #region Variables

        private readonly Action<TValue> handler;
        private readonly ConcurrentQueue<Entry> queue;
        private readonly HashSet<TValue> queueUnique;

        #endregion

        #region Properties

        public override string Type { get { return "simple"; } }

        public override int QueueCount { get { return queue.Count; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns false only when the unique set already holds an equal value; otherwise queues
        /// the value and returns true. The first call on a worker that is not yet activated starts
        /// RequireThreads threads before anything is queued.
        /// </summary>
        public bool Enqueue(TValue value)
        {
            if (ReferenceEquals(value, null)) throw new ArgumentNullException("value");
            if (!activated) SetThreads(RequireThreads);
            if (queueUnique != null)
            {
                if (queueUnique.Contains(value)) return false;
                lock (queueUnique) queueUnique.Add(value);
            }
            queue.Enqueue(new Entry(value));
            // The peak is only raised here; Clean sets it back to the current queue length.
            queuePeak = Math.Max(queuePeak, queue.Count);
            // While suspended no permit is released; Resume later releases permits in bulk based
            // on QueueCount, so these items are still picked up.
            if (!suspend) semaphore.Release();
            return true;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Snapshot of the waiting entries; with clear true the queue is drained one TryDequeue at
        /// a time, so items enqueued during the call may be taken as well.
        /// </summary>
        internal Entry[] ToQueueList(bool clear = false)
        {
            if (clear)
            {
                var list = new Collection<Entry>(queue.Count);
                Entry entry;
                while (queue.TryDequeue(out entry)) list.Add(entry);
                return list.ToArray();
            }
            return queue.ToArray();
        }

        #endregion

        #region Overridable members

        /// <summary>
        /// Thread body given to each WorkerThread, which passes itself as state. A handler
        /// exception is logged and the outer loop starts the inner loop again, so one failing item
        /// does not end the thread. An abort or interrupt counts as a timeout, ends both loops and
        /// removes the thread through CloseThread.
        /// </summary>
        protected override void OnProcess(object state)
        {
            var thread = state as WorkerThread;
            var eventSource = "worker." + name;
            var timeout = false;
            var wt = new Entry();
            while (!timeout && !thread.Stopped)
            {
                try
                {
                    while (!thread.Stopped)
                    {
                        semaphore.Wait();
                        // A permit can arrive without an item, because Resume, SetThreads and
                        // Close release extra permits, so an empty queue or a suspended worker
                        // simply waits again; the loop condition rechecks Stopped after each
                        // wake-up.
                        if (suspend || !queue.TryDequeue(out wt)) continue;
                        // Removing the value before the handler runs lets an equal value be queued
                        // again while this one is still being processed.
                        if (queueUnique != null) lock (queueUnique) queueUnique.Remove(wt.Value);
                        InterlockedUtil.Add(ref queueTicks, wt.DurationTicks);
                        InterlockedUtil.Increment(ref counter);
                        // A StartTime other than MinValue marks the thread busy, and
                        // WorkerThread.IsTimeout measures from it; setting it back to MinValue
                        // afterwards marks the thread idle.
                        thread.StartTime = DateTime.UtcNow;
                        handler(wt.Value);
                        PerfCounter.Increment("worker", name, thread.StartTime);
                        thread.StartTime = DateTime.MinValue;
                    }
                }
                catch (ThreadAbortException) { timeout = true; }
                catch (ThreadInterruptedException) { timeout = true; }
                catch (Exception ex)
                {
                    try
                    {
                        // ObjectDisposedException, such as a wait on the semaphore that Close
                        // disposed, is logged as trace instead of error; the entry text is added
                        // only once an item has been dequeued.
                        if (ex is ObjectDisposedException) Logger.WriteTrace(ex, eventSource, wt.IsEmpty ? string.Empty : wt.ToString());
                        else Logger.WriteError(ex, eventSource, wt.IsEmpty ? string.Empty : wt.ToString());
                    }
                    catch (Exception e2) { Logger.WriteError(e2, eventSource, "ToString() error!\r\n" + ex); }
                }
                finally
                {
                    if (timeout || thread.Stopped) try { CloseThread(thread); }
                        catch { }
                }
            }
        }

        #endregion
    }
}
