/*
 * Schedules delegates on a shared heap queue ordered by due time in ticks. Register adds one-shot
 * JobSimpleEntry items straight to the queue. The static constructor's callback runs each entry
 * and re-inserts it only while its Priority stays positive. Create instead records named recurring
 * Job<object> entries in the jobs table, which Exists, Destroy(name), Clean and GetState read.
 * Destroy() tears down both stores and the default Scheduler.
 */
namespace Drarorel.Threading
{
    using System;
    using System.Collections.Generic;
    using Collections;
    using Diagnostics;
    using Utilities;
    using Results;
    using Runtime;

    public static class JobFactory
    {
        #region Fields

        /// <summary>
        /// Named jobs from Create, keyed ordinally so names are case-sensitive; entries from
        /// Register never appear here.
        /// </summary>
        private static readonly SyncTable<string, IJobEntry> jobs;
        private static readonly HeapQueue<long, JobSimpleEntry> queue;
        
        #endregion

        #region Constructors

        static JobFactory()
        {
            JobFactory.jobs = new SyncTable<string, IJobEntry>(StringComparer.Ordinal);
            // After OnPerform a JobSimpleEntry has Priority -1 and is dropped. A JobEntry has set
            // Priority to its next due time in ticks and goes back into the heap, unless it was
            // canceled before its run and kept its non-positive priority.
            JobFactory.queue = new HeapQueue<long, JobSimpleEntry>("job", (entry) =>
            {
                // perform
                entry.OnPerform();

                // if not cancel then insert new entry with priority        
                if (entry.Priority > 0)
                    JobFactory.queue.Insert(entry);
            }, null, null, null, HeapPriorityTypes.Milliseconds, 1024);
        }

        #endregion

        #region Methods

        internal static void Clean()
        {
            foreach (IJobEntry item in JobFactory.jobs.Values)
                item.Clean();
        }

        #region State

        /*----------------------------------------------------------------------*/
        public static Collections.Collection<UnknownItem> GetState(bool formated)
        {
            Collections.Collection<UnknownItem> collection = new Collections.Collection<UnknownItem>(JobFactory.jobs.Count);
            foreach (IJobEntry entry in JobFactory.jobs.Values)
                collection.Add(new UnknownItem("Job." + entry.Name, entry.ToString(formated)));
            collection.Sort(UnknownItem.CompareName);
            return collection;
        }

        #endregion

        /*----------------------------------------------------------------------*/
        public static bool Exists(string name)
        {
            return JobFactory.jobs.ContainsKey(name);
        }

        /*----------------------------------------------------------------------*/
        public static void Register(TimeSpan interval, Action<object> handler, object state, string name = null)
        {
            // The cast truncates TotalMilliseconds, e.g. 1.9 ms becomes 1 and anything under 1 ms
            // becomes 0, which the JobSimpleEntry constructor rejects.
            JobFactory.Register((long)interval.TotalMilliseconds, handler, state, name);
        }
        public static void Register(long milliseconds, Action<object> handler, object state, string name = null)
        {            
            // The due time is fixed here as now plus milliseconds; the entry is never put in the
            // jobs table, so Destroy(name) and Exists can't reach it.
            JobSimpleEntry entry = new JobSimpleEntry(name, handler, state, milliseconds);           
            JobFactory.queue.Insert(entry);
        }

        /// <summary>
        /// One-shot entry with a typed state, run once after dueTime.
        /// </summary>
        public static void Register<T>(TimeSpan dueTime, Action<T> handler, T state, JobFlags flags = JobFlags.Undefined)
        {
            // The lambda casts the boxed state back to T before calling handler.
            JobFactory.Register((long)dueTime.TotalMilliseconds, o => handler((T)o), state);
        }

        /*----------------------------------------------------------------------*/
        /// <summary>
        /// Recurring named job whose first run is one interval after creation; Synchronized in
        /// flags runs it on the main thread.
        /// </summary>
        public static void Create(string name, TimeSpan interval, Action<object> handler, JobFlags flags)
        {
            JobFactory.Create(name, handler, interval, interval, flags.Has(JobFlags.Synchronized));
        }

        public static void Create(string name, Action<object> handler, TimeSpan interval, bool synchronized = false, bool throwIfExists = true, object state = null)
        {
            // Uses a fixed two-second due interval ahead of the regular interval.
            JobFactory.Create(name, handler, TimeSpan.FromSeconds(2), interval, synchronized, throwIfExists, state);
        }
        public static void Create(string name, Action<object> handler, TimeSpan dueInterval, TimeSpan interval, bool synchronized = false, bool throwIfExists = true, object state = null)
        {
            if (StringUtil.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (handler == null)
                throw new ArgumentNullException("handler");

            // Locking makes the existence check and Add one step, so two racing Create calls with
            // one name can't both add.
            lock (jobs)
            {
                if (throwIfExists && JobFactory.jobs.ContainsKey(name))
                    throw new ApplicationException(string.Format("JobTimer '{0}' already exists!", name));
                // With throwIfExists false, an existing job is kept and the new handler, interval
                // and state are ignored.
                if (!JobFactory.jobs.ContainsKey(name))
                    JobFactory.jobs.Add(name, new Job<object>(name, handler, state, dueInterval, interval, synchronized ? JobFlags.Synchronized : JobFlags.Undefined));
            }
        }

        /*----------------------------------------------------------------------*/
        public static void Destroy(string name)
        {
            IJobEntry entry = JobFactory.jobs.GetValue(name);
            // Unknown names are ignored.
            if (entry == null)
                return;

            JobFactory.jobs.Remove(name);
            entry.Dispose();
        }
        internal static void Destroy()
        {
            // dispose
            foreach (KeyValuePair<string, IJobEntry> kvp in JobFactory.jobs)
                kvp.Value.Dispose();
            // One-shot entries live only in the queue, so clearing it is what removes them.
            JobFactory.jobs.Clear();
            JobFactory.queue.Clear();

            // close scheduler timer            
            if (Scheduler.DefaultExists == true)
                Scheduler.Default.Dispose();
        }

        #endregion
    }
}
