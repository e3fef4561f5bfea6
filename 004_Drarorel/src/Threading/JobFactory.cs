/*
 * Holds two kinds of scheduled work: named recurring Job instances in a table keyed by ordinal
 * name, and one-shot entries in a heap queue ordered by due time. The queue callback runs each due
 * entry, logs any failure, calls Processed and puts the entry back only while its priority stays
 * positive. JobOneTime cancels itself, so it runs once. Create adds a recurring job only when the
 * name is new, and Remove or Destroy takes one out and disposes it. Destroy() tears down every
 * job, the queue and the default scheduler if one exists.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    public static class JobFactory
    {
        private static readonly SyncTable<String, JobModel> jobs;
        private static readonly HeapQueue<Int64, JobModel> queue;
        static JobFactory()
        {
            jobs = new SyncTable<String, JobModel>(StringComparer.Ordinal);

            // Entries are ordered by their Int64 priority, which JobModel sets to the UTC tick
            // count at which the entry is due.
            queue = new HeapQueue<Int64, JobModel>("job",
                (JobModel entry) =>
                {
                    // One timestamp goes to both Process and Processed, so an entry sees the same
                    // start time in each.
                    DateTime sTime = DateTime.UtcNow;
                    try
                    {
                        if (entry == null) throw new ArgumentNullException("entry");
                        entry.Process(sTime);
                    }
                    catch (Exception exc)
                    {
                        Logger.WriteError(exc, "job." + (entry == null ? "NO_NAME" : entry.Name));
                    }
                    finally
                    {
                        if (entry != null)
                        {
                            entry.Processed(sTime);
                            // Reinsertion depends on Process leaving the priority positive. An
                            // entry that set Canceled has priority -1 and drops out here, even
                            // when Process threw.
                            if (entry.Priority > 0) queue.Insert(entry);
                        }
                    }
                },
                null, null, null, HeapPriorityTypes.Milliseconds, 1024
            );
        }

        internal static void Clean()
        {
            foreach (var job in jobs.Values)
            {
                job.Clean();
            }
        }

        /// <summary>
        /// Builds one name/JSON pair per job, named 'Job.' plus the job name, sorted by name.
        /// </summary>
        public static Collection<UnknownItem> GetState(Boolean formated)
        {
            Collection<UnknownItem> values = new Collection<UnknownItem>(jobs.Count);
            foreach (JobModel item in jobs.Values)
            {
                values.Add(new UnknownItem("Job." + item.Name, item.ToString(formated)));
            }
            values.Sort(UnknownItem.CompareName);
            return values;
        }

        #region --- Methods ---

        /// <summary>
        /// Verifies if job already exists.
        /// </summary>
        /// <param name="name">Job name</param>
        /// <returns>True when there are already optimistically defined job.</returns>
        public static Boolean Exists(String name)
        {
            return jobs.ContainsKey(name);
        }

        /// <summary>
        /// Execute one time function
        /// </summary>
        public static void Register(TimeSpan dueTime, Action<Object> handler, JobFlags flags = JobFlags.Undefined)
        {
            // Passes a null state, so the handler receives null.
            Register<Object>(dueTime, handler, null, flags);
        }

        /// <summary>
        /// Execute one time function
        /// </summary>
        public static void Register<T>(TimeSpan dueTime, Action<T> handler, T state, JobFlags flags = JobFlags.Undefined)
        {
            // A null name makes JobOneTime derive one from the handler method. dueTime is
            // truncated to whole milliseconds and must come to at least 1: 0.5 ms becomes 0, and
            // the JobModel constructor throws ArgumentOutOfRangeException.
            queue.Insert(new JobOneTime<T>(null, (long)dueTime.TotalMilliseconds, flags, handler, state));
        }

        /// <summary>
        /// Execute one time function
        /// </summary>
        public static void Register(TimeSpan interval, Action<Object> handler, Object state, String name = null)
        {
            // The same millisecond truncation and lower bound apply here.
            Register((long)interval.TotalMilliseconds, handler, state, name);
        }

        /// <summary>
        /// Execute one time function
        /// </summary>
        public static void Register(long milliseconds, Action<Object> handler, Object state, String name = null)
        {
            JobOneTime<Object> entry = new JobOneTime<Object>(name, milliseconds, JobFlags.Undefined, handler, state);
            queue.Insert(entry);
        }

        /// <summary>
        /// Execute one time function
        /// </summary>
        public static void Register<T>(JobOneTime<T> entry)
        {
            queue.Insert(entry);
        }

        public static Boolean Create(String name, TimeSpan interval, Action<Object> handler, JobFlags flags = JobFlags.Synchronized | JobFlags.AsyncProcessing)
        {
            // The interval also serves as the delay before the first run.
            return Create<Object>(name, interval, interval, handler, null, flags);
        }
        public static Boolean Create<T>(String name, TimeSpan dueInterval, TimeSpan interval, Action<T> handler, T state = default(T), JobFlags flags = JobFlags.Synchronized | JobFlags.AsyncProcessing)
        {
            if (StringUtil.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (handler == null) throw new ArgumentNullException("handler");

            // The lock makes the existence check and the Add one step between concurrent Create
            // calls. The Job, and so its timer, is built only when the name is free.
            lock (jobs)
            {
                if (!jobs.ContainsKey(name))
                {
                    jobs.Add(name, new Job<T>(name, handler, state, dueInterval, interval, flags));
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public static void Remove(String name)
        {
            // Unknown names are ignored; disposing the job after removing it stops its timer.
            JobModel job = jobs.GetValue(name);
            if (job == null) return;
            jobs.Remove(name);
            job.Dispose();
        }

        /// <summary>
        /// Remove job.
        /// </summary>
        public static void Destroy(String name)
        {
            // Performs the same steps as Remove.
            JobModel job = jobs.GetValue(name);
            if (job == null) return;
            jobs.Remove(name);
            job.Dispose();
        }

        /// <summary>
        /// Destroy all jobs.
        /// </summary>
        internal static void Destroy()
        {
            // Each job is disposed before the table is cleared, which stops every job timer.
            foreach (var job in jobs)
            {
                job.Value.Dispose();
            }
            jobs.Clear();
            queue.Clear();

            // DefaultExists is checked first so that teardown does not create a default scheduler
            // only to dispose it.
            if (Scheduler.DefaultExists) Scheduler.Default.Dispose();
        }

        #endregion
    }
}
