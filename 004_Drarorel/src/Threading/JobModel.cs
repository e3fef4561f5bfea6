/*
 * Base for schedulable entries: a name, flags and an Int64 priority holding the absolute UTC tick
 * time at which the entry is due, which heap queues use for ordering. Cancelling overwrites the
 * priority with -1, and any non-positive priority counts as cancelled. JobOneTime wraps a handler
 * and its state and cancels itself before running, so the JobFactory queue runs it once.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    public abstract class JobModel : IHeapEntry<Int64>, IDisposable
    {
        #region --- Fields ---

        protected Int64 priority;
        protected readonly String name;
        protected readonly JobFlags flags;

        #endregion

        #region --- Methods ---

        protected JobModel(String name, Int64 milliSeconds, JobFlags flags)
        {
            // Zero or negative delays are rejected. A delay of 1500 ms gives a priority of now
            // plus 15,000,000 ticks.
            if (milliSeconds <= 0) throw new ArgumentOutOfRangeException(String.Format("Execution time out of range '{0}' ms!", milliSeconds));
            this.name = name;
            this.priority = DateTime.UtcNow.AddMilliseconds(milliSeconds).Ticks;
            this.flags = flags;
        }

        #endregion

        #region --- Properties ---

        public String Name
        {
            get { return this.name; }
        }

        public Int64 Priority
        {
            get { return this.priority; }
        }

        public Boolean Canceled
        {
            set
            {
                // Only true has an effect; setting false leaves the priority unchanged.
                if (value) InterlockedUtil.Exchange(ref this.priority, -1L);
            }

            get { return this.priority <= 0; }
        }

        public Int32 Position { get; set; }

        internal virtual Boolean IsAsyncProcessing { get { return flags.Has(JobFlags.AsyncProcessing); } }

        #endregion

        #region --- Methods ---

        public abstract void Process(DateTime started);
        public abstract void Processed(DateTime started);
        public abstract void Clean();

        public virtual void Dispose()
        {
            this.Canceled = true;
        }

        public override String ToString()
        {
            return ToString(false);
        }
        public virtual String ToString(Boolean formated)
        {
            return this.name;
        }

        #endregion
    }

    public class JobOneTime<T> : JobModel
    {
        protected readonly Action<T> handler;
        protected readonly T state;

        /// <summary>
        /// With no name given, one is built from the handler method name. A null handler together
        /// with a null name therefore throws NullReferenceException before the base constructor
        /// runs.
        /// </summary>
        public JobOneTime(String name, Int64 milliseconds, JobFlags flags, Action<T> handler, T state)
            : base(name ?? "Handler^[" + handler.Method.Name + "]", milliseconds, flags)
        {
            this.handler = handler;
            this.state = state;
        }

        public override void Process(DateTime started)
        {
            // Cancelling before the call means the entry is not requeued even when the handler
            // throws.
            this.Canceled = true;
            this.handler(this.state);
        }

        public override void Processed(DateTime started)
        {
        }

        public override void Clean()
        {
        }
    }
}
