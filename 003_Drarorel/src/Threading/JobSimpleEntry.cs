/*
 * A single delegate run as a heap entry whose priority is its due time in UTC ticks, with a
 * non-positive priority meaning canceled. OnPerform cancels before invoking so JobFactory's queue
 * won't reinsert it, and JobEntry overrides it to reschedule.
 */
namespace Drarorel.Threading
{
    using System;
    using Collections;
    using Diagnostics;
    using Net.Handlers;
    using Runtime;
    using Utilities;

    internal class JobSimpleEntry : IDisposable, IJobEntry, IHeapEntry<long>
    {
        #region Fields

        protected long priority;
        protected readonly string name;
        protected readonly Action<object> handler;        
        protected readonly object state;

        #endregion

        #region Constructors

        public JobSimpleEntry(string name, Action<object> handler, object state, long intervalMilliseconds)
        {
            if (intervalMilliseconds <= 0)
                throw new ArgumentOutOfRangeException("intervalMilliseconds");
                    
            this.name    = name;
            this.handler = handler;
            // E.g. 500 ms from now adds 5,000,000 ticks to the current UTC time, since a tick is
            // 100 ns.
            this.priority = DateTime.UtcNow.AddMilliseconds(intervalMilliseconds).Ticks;
            this.state   = state;
        }

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public long Priority
        {
            get
            {
                return this.priority;
            }
        }

        public bool Canceled
        {
            get
            {
                // Any positive value is a due time, so canceling needs no separate flag.
                return this.priority <= 0L;
            }
            set
            {
                // Setting false is ignored; only a new priority, as JobEntry assigns, clears the
                // cancel.
                if (value == true)
                    this.priority = -1L;
            }
        }

        public int Position { get; set; }

        #endregion

        #region Methods

        public void Dispose()
        {
            this.Canceled = true;
        }

        internal virtual void OnPerform()
        {
            // Cancel is set before the call, so the entry stays canceled whether the handler
            // returns or throws.
            this.Canceled = true;
            try
            {         
                this.handler.Invoke(this.state);
            }
            catch (Exception ex)
            {                
                // Unnamed entries are logged by their handler's method name.
                Logger.WriteError(ex, "job." + (this.name ?? "Handler^[" + this.handler.Method.Name + "]"));
            }
        }

        public virtual void Clean()
        {
        }

        public override string ToString()
        {
            return this.ToString(false);
        }
        public virtual string ToString(bool formated)
        {
            return this.name ?? "Handler^[" + this.handler.Method.Name + "]";
        }

        #endregion
    }
}
