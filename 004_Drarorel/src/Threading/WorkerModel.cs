/*
 * Base for named workers that run a pool of background threads fed by a shared semaphore. The
 * thread count comes from the configured section, or from the constructor default when the section
 * gives none, and SetThreads grows or shrinks the pool; OnChanged and OnMonitor call it again when
 * configuration or state drifts. Each pool thread is a WorkerThread that runs the subclass's
 * OnProcess and records when its current item began, and OnMonitor uses that time to reset threads
 * that run past the section timeout. Counters for processed items, queue wait ticks and queue peak
 * feed ToString and are reset by Clean and OnMonitor. Suspend and Resume set a flag that the
 * processing loop checks, and Close stops the threads and disposes the semaphore.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Serialization.Json;
using Drarorel.Threading.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    public abstract class WorkerModel
    {
        #region Nested Types

        /// <summary>
        /// Wraps one background thread together with the flags that the processing loop and the
        /// monitor share: Stopped asks the loop to exit, and StartTime is MinValue while the thread
        /// is idle.
        /// </summary>
        protected sealed class WorkerThread : IEquatable<WorkerThread>
        {
            public delegate void ThreadResettedHandler(object value, bool timeOut);

            #region Constructor

            public WorkerThread(ParameterizedThreadStart pts, string name, ThreadResettedHandler threadResetted)
            {
                this.threadResetted = threadResetted;
                Reset(pts, name);
            }

            #endregion

            #region Variables

            private Thread thread;
            public bool Stopped;
            public DateTime StartTime;
            public object Container;
            private readonly ThreadResettedHandler threadResetted;

            #endregion

            #region Properties

            public int ThreadID { get { return thread == null ? 0 : thread.ManagedThreadId; } }
            public string Name { get { return thread == null ? "undefined" : thread.Name; } }
            public bool IsClosed { get { return (thread == null); } }

            #endregion

            #region Public methods

            /// <summary>
            /// True only when a non-zero timeout is set and the current item has run longer than
            /// it; a 90 s timeout with StartTime 100 s ago gives true.
            /// </summary>
            public bool IsTimeout(TimeSpan timeout)
            {
                return (timeout != TimeSpan.Zero
                    && StartTime != DateTime.MinValue
                    && DateTime.UtcNow.Subtract(StartTime) > timeout);
            }
            public TimeSpan GetDuration()
            {
                return (StartTime == DateTime.MinValue ? TimeSpan.Zero
                    : DateTime.UtcNow.Subtract(StartTime));
            }
            /// <summary>
            /// Replaces the thread. An existing thread keeps its name, is stopped and joined for
            /// DateTimeUtil.TS_SECONDS_02, and is aborted if it has not exited. Stopped is then
            /// cleared so the new loop runs, and threadResetted gets Container and timeOut before
            /// the new thread starts with this wrapper as its argument.
            /// </summary>
            public void Reset(ParameterizedThreadStart pts, string name = null, bool timeOut = false)
            {
                if (thread != null)
                {
                    name = thread.Name;
                    Close(DateTimeUtil.TS_SECONDS_02);
                    Stopped = false;
                }
                if (threadResetted != null) threadResetted(Container, timeOut);
                (thread = new Thread(pts) { Name = name, IsBackground = true }).Start(this);
            }
            /// <summary>
            /// Sets Stopped; a non-zero wait joins the thread for that long and aborts it if it is
            /// still running, while a zero wait skips the join. The reference is dropped in both
            /// cases, so IsClosed becomes true.
            /// </summary>
            public void Close(TimeSpan wait)
            {
                Stopped = true;
                if (wait != TimeSpan.Zero && thread != null && !thread.Join(wait))
                    thread.Abort();
                thread = null;
            }

            #endregion

            #region Object overrides

            public override int GetHashCode() { return (thread == null ? base.GetHashCode() : thread.GetHashCode()); }
            public override bool Equals(object obj) { return Equals(obj as WorkerThread); }
            /// <summary>
            /// Equality is by managed thread id; a closed wrapper reports id 0.
            /// </summary>
            public bool Equals(WorkerThread other) { return (other != null && ThreadID == other.ThreadID); }

            #endregion
        }

        #endregion

        #region Constructor

        internal WorkerModel()
        {
            syncThreads = new object();
            counter = 0;
            counterPrev = 0;
        }
        /// <summary>
        /// defaultThreads is raised to at least 1. A section Timeout of zero is replaced by the
        /// given timeout, so a configured timeout wins. Only the simple form creates the thread
        /// list and the semaphore, which starts with no permits so threads block until items
        /// arrive.
        /// </summary>
        internal WorkerModel(string name, int defaultThreads, TimeSpan timeout, bool simple = true)
            : this()
        {
            this.name = name;
            this.defaultThreads = Math.Max(1, defaultThreads);
            section = ConfigUtil.GetSection<WorkersSection>().Find(this.name);
            if (section.Timeout == TimeSpan.Zero) section.Timeout = timeout;
            if (simple)
            {
                semaphore = new SemaphoreSlim(0, int.MaxValue);
                threads = new Collection<WorkerThread>(2);
            }
        }

        #endregion

        #region Variables

        protected readonly string name;
        private bool disposed;
        protected readonly SemaphoreSlim semaphore;
        private readonly Collection<WorkerThread> threads;
        private readonly object syncThreads;
        private readonly int defaultThreads;
        /// <summary>
        /// Set by the first SetThreads; until then Enqueue starts the threads, and OnChanged and
        /// OnMonitor return at once.
        /// </summary>
        protected bool activated;
        protected bool suspend;
        internal WorkerSection section;
        /// <summary>
        /// Sum of queue wait ticks since the last Clean or monitor pass; QueueDuration divides it
        /// by counter minus counterPrev.
        /// </summary>
        protected long queueTicks;
        /// <summary>
        /// Queue length at the last out-of-limit warning, so a new warning needs more than 1000
        /// additional items.
        /// </summary>
        private int queueCountInLastNotifiedOutOfLimit;
        protected int queuePeak;
        protected long counter;
        /// <summary>
        /// Counter value at the last monitor pass; OnMonitor compares it with counter to detect a
        /// frozen counter.
        /// </summary>
        private long counterPrev;
        private object container;

        #endregion

        #region Properties

        public string Name { get { return name; } }
        /// <summary>
        /// A negative configured Threads means the default is used; 0 is a valid configured count.
        /// </summary>
        public int RequireThreads { get { return section.Threads < 0 ? defaultThreads : section.Threads; } }
        public virtual int Threads { get { return threads.Count; } }
        public long Counter { get { return counter; } }
        public virtual int QueueCount { get { return 0; } }
        public int QueuePeak { get { return queuePeak; } }
        /// <summary>
        /// Average wait per item processed since the last monitor pass; 5,000,000 ticks over 10
        /// items gives 500,000 ticks, which is 50 ms.
        /// </summary>
        internal TimeSpan QueueDuration
        {
            get
            {
                long ticks = queueTicks, count = (counter - counterPrev);
                return ticks == 0 ? TimeSpan.Zero : TimeSpan.FromTicks((long)((double)ticks / (double)count));
            }
        }
        public bool IsSuspended { get { return suspend; } }
        public bool Enabled { get { return section.Enabled; } }
        public bool Activated { get { return activated; } }
        public object Container { get { return container; } set { container = value; } }
        public abstract string Type { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Only the processing loops read the flag; a thread woken while the worker is suspended
        /// leaves the queue untouched.
        /// </summary>
        public virtual void Suspend()
        {
            if (suspend) return;
            lock (syncThreads) suspend = true;
        }
        /// <summary>
        /// Releases twice the queue length, at least 2 permits, so enough threads wake to drain the
        /// items queued while suspended, for which Enqueue released none. With 7 items queued, 14
        /// permits are released, and surplus wake-ups find an empty queue and wait again.
        /// </summary>
        public virtual void Resume()
        {
            if (!suspend) return;
            lock (syncThreads)
            {
                suspend = false;
                if (semaphore != null) semaphore.Release(Math.Max(1, QueueCount) * 2);
            }
        }


        #endregion

        #region Internal methods

        /// <summary>
        /// Accepts 0 to 1000 threads. Growing adds WorkerThreads named Worker_{name}_NN, numbered
        /// from the current count, and each starts at once. Shrinking marks the highest-indexed
        /// threads stopped, releases ten permits per current thread so blocked threads wake and see
        /// Stopped, sleeps briefly, then closes and removes them. If fewer permits remain than
        /// queued items, the difference plus one is released so the remaining threads take the
        /// backlog: 20 queued items with 5 permits release 16.
        /// </summary>
        internal virtual void SetThreads(int value)
        {
            if (value < 0 || value > 1000) throw new ArgumentOutOfRangeException(string.Format("Worker_{0}: Required count of threads is not in range [0, 1000]!", name));
            lock (syncThreads)
            {
                // After activation, asking for the current count does nothing; the first call
                // always marks the worker activated, even for 0 threads.
                if (activated && threads.Count == value) return;
                activated = true;
                if (threads.Count < value)
                {
                    for (int i = threads.Count; i < value; ++i)
                        threads.Add(new WorkerThread(OnProcess, "Worker_" + name + '_' + i.ToString("00"), OnThreadResetted));
                }
                else if (threads.Count > value)
                {
                    var resettedCount = (threads.Count - value);
                    // With a count of 5 and a value of 2, resettedCount is 3 and indices 2 to 4
                    // are taken.
                    var closedThreads = threads.GetRange(threads.Count - resettedCount, resettedCount);
                    closedThreads.ForEach(wt => wt.Stopped = true);
                    semaphore.Release(threads.Count * 10);
                    Thread.Sleep(DateTimeUtil.TS_SECONDS_02);
                    foreach (var wt in closedThreads)
                    {
                        wt.Close(DateTimeUtil.TS_SECONDS_01);
                        if (threads.Contains(wt)) lock (threads) threads.Remove(wt);
                    }
                    var aa = (QueueCount - semaphore.CurrentCount);
                    if (aa > 0) semaphore.Release(aa + 1);
                }
            }
        }
        /// <summary>
        /// Runs only once. Stopped flags are set before permits are released, so woken threads exit
        /// instead of processing, and each thread gets DateTimeUtil.TS_MILLISECONDS_200 before it
        /// is aborted. A copy of the list is iterated because exiting threads call CloseThread,
        /// which removes them from the original list.
        /// </summary>
        internal virtual void Close()
        {
            if (disposed) return;
            disposed = true;
            try
            {
                var wts = new Collection<WorkerThread>(threads);
                wts.ForEach(wt => wt.Stopped = true);
                semaphore.Release(Math.Max(1, wts.Count * 2));
                wts.ForEach(wt => wt.Close(DateTimeUtil.TS_MILLISECONDS_200));
                threads.Clear();
                semaphore.Dispose();
                CacheUtil.Remove("fw-worker_" + name);
            }
            catch (Exception e) { Logger.WriteError(e); }
        }
        /// <summary>
        /// Resets the statistics: peak to the current queue length, counter to 0, and counterPrev
        /// to -1 so the next monitor pass cannot read the counter as frozen, and queue ticks to 0.
        /// </summary>
        internal virtual void Clean()
        {
            queuePeak = QueueCount;
            if (counter > 0)
            {
                InterlockedUtil.Exchange(ref counter, 0);
                counterPrev = -1;
            }
            InterlockedUtil.Exchange(ref queueTicks, 0);
        }
        /// <summary>
        /// Acts only on an activated worker that is not disposed and whose configured count differs
        /// from the current one.
        /// </summary>
        internal virtual void OnChanged() { if (!activated || RequireThreads == Threads || disposed) return; SetThreads(RequireThreads); }
        /// <summary>
        /// Over the queue limit with a non-zero counter unchanged since the last pass, the threads
        /// count as stuck, so the pool is dropped to zero and rebuilt; otherwise a warning is
        /// logged once the queue has grown by more than 1000 since the last warning. Closed threads
        /// are then removed and timed-out threads reset, the pool is resized to RequireThreads, and
        /// the per-pass statistics start over.
        /// </summary>
        internal virtual void OnMonitor()
        {
            if (!activated || disposed || suspend) return;
            if (QueueCount > section.QueueLimit)
            {
                if (counterPrev == counter && counter > 0)
                {
                    Logger.WriteError("Worker." + name + ".reset", string.Format("Count of queue items is out of limit '{0}' and counter is frozen!"
                        + "\r\nCounter: '{1}'\r\nPrevCounter: '{2}'", QueueCount, counter, counterPrev));
                    SetThreads(0); SetThreads(RequireThreads);
                }
                else if (QueueCount > section.QueueLimit && (QueueCount - queueCountInLastNotifiedOutOfLimit) > 1000)
                {
                    queueCountInLastNotifiedOutOfLimit = QueueCount;
                    Logger.WriteWarning("Worker." + name + ".OutOfLimit", string.Format("Count of queue items is out of limit '{0}'!"
                        + "\r\nCounter: '{1}'\r\nPrevCounter: '{2}'", QueueCount, counter, counterPrev));
                }
            }
            // Walks backwards because CloseThread removes entries from threads during the loop.
            for (int i = (threads.Count - 1); i >= 0; --i)
            {
                var wt = threads[i];
                if (wt.IsClosed) CloseThread(wt);
                else if (wt.IsTimeout(section.Timeout))
                {
                    // Passing timeOut true hands that flag to OnThreadResetted; the new thread
                    // keeps the old name, which the log line reports.
                    lock (syncThreads) wt.Reset(OnProcess, null, true);
                    Logger.WriteError("Worker." + name + ".timeout", string.Format("Timeout thread '{0}' ({1}) was reseted.", wt.Name, wt.ThreadID));
                }
            }
            if (RequireThreads != threads.Count) SetThreads(RequireThreads);
            InterlockedUtil.Exchange(ref queueTicks, 0);
            counterPrev = counter;
        }
        protected abstract void OnProcess(object thread);
        protected virtual void OnThreadResetted(object value, bool timeOut) { }
        /// <summary>
        /// OnProcess calls this for its own thread, so a join would wait on itself; the zero wait
        /// skips the join.
        /// </summary>
        protected void CloseThread(WorkerThread wt)
        {
            lock (syncThreads)
            {
                if (!wt.IsClosed) wt.Close(TimeSpan.Zero);
                threads.Remove(wt);
            }
        }

        #endregion

        #region Object overrides

        public override string ToString() { return ToString(false); }
        /// <summary>
        /// With formated true, the output carries HTML bold markup and readable durations for
        /// display; with false, it has raw numbers in milliseconds and adds the counter. Subclasses
        /// append fields through the protected overload before the object is closed.
        /// </summary>
        public string ToString(bool formated)
        {
            var pc = PerfCounter.GetCounterEntry("worker", Name);
            using (var builder = InstanceProvider.Get<JsonBuilder>())
            {
                builder.WriteStartObject();
                if (formated)
                {
                    builder.WriteStartObject("queue");
                    builder.Write("current", "<b>" + QueueCount + "</b>");
                    builder.Write("max", QueuePeak);
                    builder.Write("duration", DateTimeUtil.ToString(QueueDuration));
                    builder.WriteEndObject();
                    builder.Write("threads", Threads);
                    builder.Write("rps", "<b>" + (pc == null ? 0f : pc.H_Rps) + "</b>");
                    builder.Write("duration", DateTimeUtil.ToString(pc == null ? TimeSpan.Zero : pc.H_Duration));
                }
                else
                {
                    builder.WriteStartObject("queue");
                    builder.Write("current", QueueCount);
                    builder.Write("max", QueuePeak);
                    builder.Write("duration", QueueDuration.TotalMilliseconds);
                    builder.WriteEndObject();
                    builder.Write("threads", Threads);
                    builder.Write("counter", Counter);
                    builder.Write("rps", pc == null ? 0f : pc.H_Rps);
                    builder.Write("duration", (pc == null ? TimeSpan.Zero : pc.H_Duration).TotalMilliseconds);
                }
                ToString(formated, builder);
                builder.WriteEndObject();
                return builder.ToString();
            }
        }
        protected virtual void ToString(bool formated, JsonBuilder builder) { }

        #endregion

        #region Internal methods

        /// <summary>
        /// GetState calls this for workers whose Type is 'multi' and reports each worker it
        /// returns.
        /// </summary>
        internal virtual Collection<WorkerModel> ToWorkers() { return new Collection<WorkerModel>() { this }; }

        #endregion
    }
}
