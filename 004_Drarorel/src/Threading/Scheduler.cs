/*
 * Runs a background thread that wakes at a fixed interval, asks each registered heap queue for its
 * due entries and hands them to a worker, which calls back into the owning queue to run each one.
 * EntryArgs pairs each entry with its queue so that the worker knows where to send it. A shared
 * default instance is created on first use under the name 'default'. Dispose stops the loop and
 * waits a limited time for the thread to end.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    internal struct EntryArgs
    {
        public readonly IHeapQueue Queue;
        public readonly Object Entry;

        public EntryArgs(IHeapQueue queue, Object entry)
        {
            this.Queue = queue;
            this.Entry = entry;
        }
    }

    public class Scheduler : IDisposable
    {
        /// <summary>
        /// Converts ticks to milliseconds: one tick is 100 ns, so 10,000 ticks make 1 ms.
        /// </summary>
        private const Double MILLISECOND_TICKS = 0.0001;

        internal static TimeSpan DefaultInterval = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// volatile so that Default and DefaultExists see an instance published by another thread.
        /// </summary>
        private static volatile Scheduler instance;

        private readonly String name;
        private readonly Collection<IHeapQueue> queues;
        private Worker<EntryArgs> worker;
        private Thread thread;
        private TimeSpan interval;
        private Boolean stopped;
        private Scheduler()
            : this("default", DefaultInterval)
        {
        }

        public Scheduler(String name, TimeSpan interval)
        {
            if (StringUtil.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            // Negative intervals are rejected, and zero is accepted.
            if (interval < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException("interval");

            this.name = name;
            this.interval = interval;
            this.queues = new Collection<IHeapQueue>(10);

            // A background thread does not keep the process alive.
            thread = new Thread(OnProcess) { Name = "Scheduler." + this.name, IsBackground = true };
            thread.Start();
        }

        internal static Boolean DefaultExists
        {
            get { return instance != null; }
        }

        internal static Scheduler Default
        {
            get
            {
                // Created through InstanceUtil on the first read.
                return instance ?? (InstanceUtil.Create(ref instance));
            }
        }

        public String Name
        {
            get { return this.name; }
        }

        public void Dispose()
        {
            this.stopped = true;
            // Clearing the list ends a pass in progress at its next count check.
            this.queues.Clear();
            if (this.thread == null) return;
            // The thread gets one interval plus 50 ms to notice stopped and exit; after that it is
            // aborted.
            if (!this.thread.Join(this.interval.Add(DateTimeUtil.TS_MILLISECONDS_050))) this.thread.Abort();

            this.thread = null;
        }
        internal Collection<UnknownItem> GetState(Boolean formated)
        {
            Collection<UnknownItem> values = new Collection<UnknownItem>(queues.Count);
            foreach (IHeapQueue queue in queues)
            {
                values.Add(new UnknownItem("Queue." + queue.Name, queue));
            }
            values.Sort(UnknownItem.CompareName);
            return values;
        }

        #region --- Methods ---

        /// <summary>
        /// The lock serializes registrations; the processing loop reads the list without taking the
        /// lock.
        /// </summary>
        public void Register(IHeapQueue queue)
        {
            lock (queues)
            {
                queues.Add(queue);
            }
        }

        private void OnProcess()
        {
            // Waits 200 ms, then creates the worker on this thread. The default scheduler's worker
            // is named 'scheduler', and the worker of any other scheduler is named 'scheduler.'
            // plus the scheduler's name.
            Thread.Sleep(TimeSpan.FromMilliseconds(200));

            Collection<Object> entries = new Collection<Object>(10);
            worker = WorkerFactory.Create<EntryArgs>(StringUtil.IsEquals(this.name, "default", true) ? "scheduler" : "scheduler." + this.name, args => args.Queue.Call(args.Entry), 1, false, true);

            while (!this.stopped)
            {
                try
                {
                    TimeSpan duration = TimeSpan.Zero;
                    while (!this.stopped)
                    {
                        // Sleeps for the interval minus the last pass's duration, clamped at zero.
                        // With the 100 ms default, a 30 ms pass (300,000 ticks) leaves 700,000
                        // ticks, which MILLISECOND_TICKS turns into 70 ms.
                        Thread.Sleep((Int32)Math.Max(0.0, (interval.Ticks - duration.Ticks) * MILLISECOND_TICKS));
                        if (this.stopped) break;
                        DateTime sTime = DateTime.UtcNow;

                        for (Int32 i = 0; i < queues.Count; i++)
                        {
                            IHeapQueue queue = queues[i];
                            // OnProcess fills the shared list with this queue's due entries. The
                            // list is cleared after each queue so that batches from different
                            // queues do not mix.
                            queue.OnProcess(ref entries);

                            if (entries.Count <= 0) continue;
                            foreach (Object entry in entries)
                            {
                                worker.Enqueue(new EntryArgs(queue, entry));
                            }
                            entries.Clear();
                        }

                        duration = DateTimeUtil.ToDuration(sTime);
                        // A pass that takes the whole interval is reported only when debug logging
                        // for 'scheduler' is on, and the next sleep is then zero.
                        if (duration >= interval && Logger.IsDebugSectionEnabled("scheduler"))
                        {
                            Logger.WriteDebug("Scheduler." + this.name, String.Format("Critical duration '{0}' of evaluation!", duration));
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // An abort or interrupt ends the thread.
                    break;
                }
                catch (ThreadInterruptedException)
                {
                    break;
                }
                catch (Exception exc)
                {
                    // Other exceptions are logged, and the inner loop restarts with duration reset
                    // to zero, so the next wait is a full interval.
                    Logger.WriteError(exc);
                }
            }
        }
        #endregion
    }
}
