/*
 * Runs a named pool of background worker threads, sized from a configuration section looked up by
 * name and supervised by periodic calls to OnMonitor. SetThreads grows the pool by starting
 * WorkerThread instances, or shrinks it by flagging the last threads Stopped, releasing semaphore
 * permits and then joining them. OnMonitor restarts the whole pool when the queue is over its
 * limit and the counter has not moved since the previous call. It also resets threads that exceed
 * the configured timeout and resizes the pool, and Close stops everything. Derived classes supply
 * OnProcess, the queue count and extra JSON fields through ToString.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Drarorel.Diagnostics;
using Drarorel.Serialization;
using Drarorel.Serialization.Json;
using Drarorel.Threading.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading {

    public abstract class WorkerModel {

        protected readonly string name;
        /// <summary>
        /// Set once by Close; after that, Close, OnChanged and OnMonitor return early.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Created with zero permits, so a wait on it completes only after a Release; permits are
        /// released by Resume, by SetThreads when shrinking, and by Close.
        /// </summary>
        protected readonly SemaphoreSlim semaphore;
        protected readonly List<WorkerModel.WorkerThread> threads;
        /// <summary>
        /// Guards suspend and pool resizing; SetThreads takes no lock itself, so OnChanged and
        /// OnMonitor lock this object around their calls.
        /// </summary>
        protected readonly object syncThreads;
        protected readonly int defaultThreads;
        /// <summary>
        /// Becomes true on the first SetThreads call; until then OnChanged and OnMonitor do
        /// nothing.
        /// </summary>
        protected bool activated;
        protected bool suspend;

        internal WorkerSection section;

        protected int grow;
        /// <summary>
        /// Tick total that QueueDuration reads; it is zeroed at the end of each OnMonitor.
        /// </summary>
        protected long queueTicks;
        /// <summary>
        /// Queue count at the last out-of-limit warning, used to space warnings more than 1000
        /// items apart.
        /// </summary>
        protected int queueCountInLastNotifiedOutOfLimit;
        protected int queuePeak;
        protected long counter;
        /// <summary>
        /// Holds counter as of the previous OnMonitor, so counter minus counterPrev covers one
        /// monitor interval; equality with a positive counter is treated as a frozen counter.
        /// </summary>
        protected long counterPrev;

        protected object container;

        public abstract string Type { get; }

        protected abstract void OnProcess(object thread);

        internal WorkerModel() {
            syncThreads = new object();
            counter = 0L;
            counterPrev = 0L;
        }

        /// <summary>
        /// The thread count is clamped to at least 1, and the given timeout overwrites the Timeout
        /// of the configuration section found by name.
        /// </summary>
        internal WorkerModel(string name, int defaultThreads, TimeSpan timeout
            , bool simple = true
        ) : this() {

            this.name = name;
            this.defaultThreads = Math.Max(1, defaultThreads);

            section = ConfigUtil.GetSection<WorkersSection>().Find(this.name);
            section.Timeout = timeout;

            // When simple is false, the semaphore and thread list stay null, and Threads,
            // SetThreads, Resume and Close dereference them.
            if (simple) {
                semaphore = new SemaphoreSlim(0, Int32.MaxValue);
                threads = new List<WorkerThread>(2);

            }
        }

        public string Name {
            get { return name; }
        }

        /// <summary>
        /// Uses the configured count when it is zero or more, and otherwise the constructor
        /// default. For example, Threads = -1 with a default of 4 gives 4, and Threads = 0 gives 0.
        /// </summary>
        public int RequireThreads {
            get { return (section.Threads >= 0) ? section.Threads : defaultThreads; }
        }

        public virtual int Threads {
            get { return threads.Count; }
        }

        public long Counter {
            get { return counter; }
        }

        public virtual int QueueCount {
            get { return 0; }
        }

        public int QueuePeak {
            get { return queuePeak; }
        }
        /// <summary>
        /// Average ticks per counted item in the current monitor interval. For example, queueTicks
        /// 5,000,000 with counter 110 and counterPrev 100 gives 500,000 ticks, which is 50 ms; zero
        /// ticks gives TimeSpan.Zero.
        /// </summary>
        internal TimeSpan QueueDuration {
            get {
                long ticks = queueTicks;
                long count = counter - counterPrev;
                return (ticks != 0L)
                    ? TimeSpan.FromTicks((long)(ticks / (double)count))
                    : TimeSpan.Zero;
            }
        }

        public bool IsSuspended {
            get { return suspend; }
        }
        public bool Enabled {
            get { return section.Enabled; }
        }
        public bool Activated {
            get { return activated; }
        }
        public object Container {
            get { return container; }
            set { container = value; }
        }

        /// <summary>
        /// Only sets the flag under the lock; OnMonitor skips all supervision while the flag is
        /// set.
        /// </summary>
        public virtual void Suspend() {

            if (suspend)
                return;

            lock (syncThreads) {
                suspend = true;
            }
        }

        /// <summary>
        /// Releases twice the queue count in permits, at least 2, so that many waits can complete;
        /// for example, QueueCount 5 releases 10.
        /// </summary>
        public virtual void Resume() {

            if (!suspend)
                return;

            lock (syncThreads) {
                suspend = false;
                semaphore.Release(Math.Max(1, QueueCount) * 2);
            }
        }

        /// <summary>
        /// Values outside 0..1000 throw before anything changes; any valid call marks the worker
        /// activated.
        /// </summary>
        internal virtual void SetThreads(int value) {

            if ((value < 0) || (value > 1000)) {
                throw new ArgumentOutOfRangeException(String.Format("Worker_{0}: Required count of threads is not in range [0, 1000]!", this.name));
            }

            this.activated = true;

            if (threads.Count < value) {
                // New threads are named Worker_ plus the name and a two-digit index, so index 3
                // ends in _03; each starts running as soon as it is constructed.
                for (int i = threads.Count; i < value; i++) {
                    threads.Add(new WorkerThread(OnProcess, "Worker_" + name + '_' + i.ToString("00"), OnThreadResetted));
                }
            }
            else if (threads.Count > value) {

                // Shrinking takes the highest-indexed threads, so going from 5 threads to 2 stops
                // indexes 2, 3 and 4.
                int count = (threads.Count - value);
                List<WorkerThread> _stoppedThreads = threads.GetRange((threads.Count - count), count);
                _stoppedThreads.ForEach(delegate(WorkerThread wt) {
                    wt.Stopped = true;
                });
                // Permits are released before the pause so that stopped threads waiting on the
                // semaphore can wake and see Stopped; Close then aborts any thread still running
                // after its wait.
                semaphore.Release(threads.Count * 10);
                Thread.Sleep(DateTimeUtil.TS_SECONDS_02);

                foreach (WorkerThread wt in _stoppedThreads) {
                    wt.Close(DateTimeUtil.TS_SECONDS_01);
                    // Contains and Remove use WorkerThread equality, which compares ThreadID;
                    // after Close the instance reports ThreadID 0.
                    if (threads.Contains(wt)) {
                        lock (threads) {
                            threads.Remove(wt);
                        }
                    }
                }

                // Tops up permits to the queue count plus one; for example, QueueCount 8 with
                // CurrentCount 3 releases 6.
                int reqSemaphore = (QueueCount - semaphore.CurrentCount);
                if (reqSemaphore > 0) {
                    semaphore.Release(reqSemaphore + 1);
                }
            }
        }

        /// <summary>
        /// disposed is set before the work, so a failure part-way is logged and not retried.
        /// Threads are flagged first, then permits are released, then each thread is joined for a
        /// short wait. The semaphore is disposed only after all joins, and the cache entry keyed
        /// __app_worker_ plus the name is removed.
        /// </summary>
        internal virtual void Close() {

            if (disposed)
                return;

            disposed = true;

            try {

                List<WorkerModel.WorkerThread> stopped = new List<WorkerThread>(threads);
                stopped.ForEach(delegate(WorkerThread wt) {
                    wt.Stopped = true;
                });
                semaphore.Release(Math.Max(1, stopped.Count * 2));
                stopped.ForEach(delegate(WorkerThread wt) {
                    wt.Close(DateTimeUtil.TS_MILLISECONDS_200);
                });
                threads.Clear();
                semaphore.Dispose();
                CacheUtil.Remove("__app_worker_" + name);

            }
            catch (Exception exc) {
                Logger.WriteError(exc);
            }
        }

        /// <summary>
        /// The peak becomes the current queue count. A positive counter becomes 1 with counterPrev
        /// 0, so the next OnMonitor sees them differ and does not treat the counter as frozen.
        /// </summary>
        internal virtual void Clean() {

            queuePeak = QueueCount;
            if (counter > 0) {
                InterlockedUtil.Exchange(ref counter, 1L);
                counterPrev = 0L;
            }
        }

        /// <summary>
        /// Returns when the pool is not activated, is closed, or already has the required nonzero
        /// size. A required count of 0 always goes through and stops every thread.
        /// </summary>
        internal virtual void OnChanged() {
            if ((!activated) || (RequireThreads != 0 && RequireThreads == Threads) || disposed) {
                return;
            }

            lock (syncThreads) {
                SetThreads(RequireThreads);
            }
        }

        internal virtual void OnMonitor() {
            if (!activated || disposed || suspend) {
                return;
            }
            else {

                int requireThreads = RequireThreads;
                // Over the limit, a positive counter unchanged since the last call triggers a full
                // restart with no fewer threads than now. Otherwise a warning is logged only once
                // the queue has grown by more than 1000 since the last warning; for example, a
                // last warning at 1500 and a queue of 2600 logs one.
                if (QueueCount > this.section.QueueLimit) {
                    if (counterPrev == counter && counter > 0) {
                        Logger.WriteError("Worker." + name + ".reset",
                            String.Format(
                                "Count of queue items is out of limit '{0}' and counter is frozen!\r\nWorker threads reloading...\r\nCounter: '{1}'\r\nPrevCounter: '{2}'",
                                QueueCount, counter, counterPrev
                            )
                        );
                        int minThreads = Math.Max(requireThreads, Threads);
                        lock (syncThreads) {
                            SetThreads(0);
                            SetThreads(minThreads);
                        }
                    }
                    else if (
                        QueueCount > this.section.QueueLimit
                        &&
                        (QueueCount - queueCountInLastNotifiedOutOfLimit) > 1000
                    ) {
                        queueCountInLastNotifiedOutOfLimit = QueueCount;
                        Logger.WriteWarning("Worker." + name + ".OutOfLimit",
                            String.Format("Count of queue items is out of limit '{0}'!\r\nCounter: '{1}'\r\nPrevCounter: '{2}'\r\nSuspended: '{3}'",
                                QueueCount, counter, counterPrev, suspend
                            )
                        );
                    }
                }
                // Walks backwards because CloseThread removes entries from the list during the
                // loop.
                for (int i = threads.Count - 1; i >= 0; i--) {

                    WorkerThread wt = threads[i];

                    if (wt.IsClosed) {
                        CloseThread(wt);
                    }
                    else if (TimeSpan.Zero.Equals(this.section.Timeout) == false) {

                        if (wt.IsTimeout(this.section.Timeout)) {
                            lock (syncThreads) {
                                wt.Reset(OnProcess, null, true);
                            }
                            Logger.WriteError("Worker." + name + ".timeout",
                                String.Format("Timeout thread '{0}' ({1}) was reset.", wt.Name, wt.ThreadID)
                            );
                        }
                    }
                }

                // With a required count of 0, the monitor does not resize the pool.
                if (requireThreads != 0 && requireThreads != Threads) {
                    lock (syncThreads) {
                        SetThreads(RequireThreads);
                    }
                }

                // Starts a new interval: QueueDuration and the frozen-counter check both measure
                // from here.
                InterlockedUtil.Exchange(ref queueTicks, 0L);
                counterPrev = counter;
            }
        }

        /// <summary>
        /// Called by WorkerThread.Reset with that thread's Container before the new thread starts,
        /// including at construction; timeOut is true only for resets from the timeout check.
        /// </summary>
        protected virtual void OnThreadResetted(object value, bool timeOut) {
        }

        protected void CloseThread(WorkerThread wt) {
            lock (syncThreads) {
                threads.Remove(wt);
            }
        }

        #region ToString

        public override string ToString() {
            return ToString(false);
        }
        /// <summary>
        /// Writes a queue sub-object, the thread count, and rps and duration from the worker perf
        /// counter entry, using 0 when there is no entry; the derived ToString then adds fields
        /// before the object is closed. The formatted form wraps current and rps in b tags and
        /// renders durations as text. The plain form uses milliseconds and also writes counter.
        /// </summary>
        public string ToString(bool formated) {

            PerfCounter pc = PerfCounter.GetCounterEntry("worker", Name);

            string json = null;
            using (JsonBuilder builder = Runtime.InstanceProvider.Get<JsonBuilder>()) {

                builder.WriteStartObject();

                if (formated) {
                    builder.WriteStartObject("queue");
                    builder.Write("current", "<b>" + QueueCount + "</b>");
                    builder.Write("max", QueuePeak);
                    builder.Write("duration", DateTimeUtil.ToString(QueueDuration));
                    builder.WriteEndObject();

                    builder.Write("threads", Threads);

                    builder.Write("rps", "<b>" + ((pc != null) ? pc.H_Rps : 0f) + "</b>");
                    builder.Write("duration", DateTimeUtil.ToString((pc != null) ? pc.H_Duration : TimeSpan.Zero));
                }
                else {

                    builder.WriteStartObject("queue");
                    builder.Write("current", QueueCount);
                    builder.Write("max", QueuePeak);
                    builder.Write("duration", QueueDuration.TotalMilliseconds);
                    builder.WriteEndObject();

                    builder.Write("threads", Threads);
                    builder.Write("counter", Counter);
                    builder.Write("rps", (pc != null) ? pc.H_Rps : 0f);
                    builder.Write("duration", ((pc != null) ? pc.H_Duration : TimeSpan.Zero).TotalMilliseconds);

                }

                ToString(formated, builder);

                builder.WriteEndObject();
                json = builder.ToString();
            }

            return json;
        }
        protected virtual void ToString(bool formated, JsonBuilder builder) {
        }

        #endregion

        /// <summary>
        /// Returns a one-item list holding this worker.
        /// </summary>
        internal virtual List<WorkerModel> ToWorkers() {
            List<WorkerModel> workers = new List<WorkerModel>();
            workers.Add(this);
            return workers;
        }

        #region WorkerThread

        /// <summary>
        /// Wraps one background Thread, which is started with this WorkerThread as its argument;
        /// OnProcess therefore receives it as the object parameter and can read Stopped, StartTime
        /// and Container.
        /// </summary>
        protected sealed class WorkerThread : IEquatable<WorkerModel.WorkerThread> {

            /// <summary>
            /// Delegate signature for an event handler that deals with thread resetted.
            /// </summary>
            public delegate void ThreadResettedHandler(object value, bool timeOut);

            private Thread thread;

            /// <summary>
            /// Set by Close and by SetThreads to tell the running loop to exit; Reset clears it
            /// before starting a replacement.
            /// </summary>
            public bool Stopped;
            /// <summary>
            /// MinValue means untimed: IsTimeout returns false and GetDuration returns zero.
            /// </summary>
            public DateTime StartTime;
            public object Container;

            private readonly ThreadResettedHandler threadResetted;

            public WorkerThread(ParameterizedThreadStart pts, string name, ThreadResettedHandler threadResetted) {

                this.threadResetted = threadResetted;
                this.Reset(pts, name);
            }

            public int ThreadID {
                get { return (thread != null) ? thread.ManagedThreadId : 0; }
            }
            public string Name {
                get { return (thread != null) ? thread.Name : "undefined"; }
            }
            public bool IsClosed {
                get { return (thread == null); }
            }
            public bool IsTimeout(TimeSpan timeout) {
                return ((StartTime != DateTime.MinValue) && ((DateTime.UtcNow - StartTime) > timeout));
            }

            public TimeSpan GetDuration() {
                return (StartTime != DateTime.MinValue)
                    ? (DateTime.UtcNow - StartTime)
                    : TimeSpan.Zero;
            }


            /// <summary>
            /// Отмена текущего потока и создание нового.
            /// </summary>
            public void Reset(ParameterizedThreadStart pts, string name = null, bool timeOut = false) {

                // When a thread already exists, its name is kept even if another is passed. The
                // old thread gets a join wait before any abort, and Stopped is cleared so the new
                // thread is not told to exit at once.
                if (thread != null) {
                    name = this.thread.Name;
                    this.Close(DateTimeUtil.TS_SECONDS_02);
                    this.Stopped = false;
                }

                if (threadResetted != null) {
                    threadResetted(this.Container, timeOut);
                }

                // A background thread does not keep the process alive.
                thread = new Thread(pts) {
                    Name = name,
                    IsBackground = true
                };

                thread.Start(this);
            }

            /// <summary>
            /// A zero wait skips joining and aborting and only drops the reference. Otherwise a
            /// thread still alive after the wait is aborted. IsClosed is true afterwards.
            /// </summary>
            public void Close(TimeSpan wait) {

                this.Stopped = true;

                if (wait != TimeSpan.Zero && thread != null && thread.Join(wait) == false) {
                    thread.Abort();
                }

                thread = null;
            }

            public override int GetHashCode() {
                return (thread != null) ? thread.GetHashCode() : base.GetHashCode();
            }
            public override bool Equals(object obj) {
                return Equals(obj as WorkerThread);
            }

            #region IEquatable<WorkerThread> Members

            /// <summary>
            /// Equality is by ThreadID, so any two closed instances, both reporting 0, compare
            /// equal.
            /// </summary>
            public bool Equals(WorkerThread other) {
                return (other != null && ThreadID == other.ThreadID);
            }

            #endregion
        }

        #endregion
    }
}
