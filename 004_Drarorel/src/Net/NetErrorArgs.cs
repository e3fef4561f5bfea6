/*
 * Carries a failed network call's method name and ServiceError, and lets one thread block in Wait
 * until another calls Resolve with a retry decision. The wait handle is created lazily under a
 * lock by whichever of Resolve or Wait runs first. If the configured auto-resolve span is
 * positive, Wait schedules a job that resolves with retry false once that span passes, so waiters
 * cannot block forever.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;

using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.Net
{
    public class NetErrorArgs : Serializable
    {
        private object syncRoot = new object();

        private string method;
        private ServiceError details;
        private bool retry;
        private bool resolved;
        private ManualResetEvent mre;
        private DateTime createTime;
        private TimeSpan autoResolveTimeSpan;

        public NetErrorArgs(string method, ServiceError details)
        {
            this.method = method;
            this.details = details;
            // Read from configuration with a five-minute default. A zero or negative value turns
            // auto-resolve off, and Wait then blocks until Resolve is called.
            this.autoResolveTimeSpan = ConfigUtil.GetTimeSpan("netError.timeout.guard", DateTimeUtil.TS_MINUTES_05);
            this.createTime = DateTime.UtcNow;
        }

        #region Properties

        public ServiceErrorType Status
        {
            get
            {
                return this.details.Type;
            }
        }

        public string Method
        {
            get
            {
                return this.method;
            }
        }

        public ServiceError Details
        {
            get
            {
                return this.details;
            }
        }

        public bool Retry
        {
            get
            {
                return this.retry;
            }

            set
            {
                this.retry = value;
            }
        }

        public bool Resolved
        {
            get
            {
                return this.resolved;
            }
        }

        /// <summary>
        /// Remaining time before auto-resolve. For example, a five-minute span created two minutes
        /// ago gives three minutes, and after expiry the value goes negative. It returns
        /// TimeSpan.MinValue when auto-resolve is off.
        /// </summary>
        public TimeSpan AutoResolveIn
        {
            get
            {
                if (this.autoResolveTimeSpan.Ticks > 0)
                {
                    return this.createTime + this.autoResolveTimeSpan - DateTime.UtcNow;
                }

                return TimeSpan.MinValue;
            }
        }

        #endregion

        #region Event handling

        public void Resolve(bool retry)
        {
            lock (this.syncRoot) //this must be sync. it makes sure mre is always initialized when resolving
            {
                if (this.mre == null)
                {
                    this.mre = new ManualResetEvent(false);
                }
            }

            // The retry and resolved values are written before Set, so a waiter woken by the event
            // sees the final decision.
            this.retry = retry;
            this.resolved = true;
            this.mre.Set();
        }

        public void Wait()
        {
            lock (this.syncRoot)
            {
                if (this.mre == null)
                {
                    this.mre = new ManualResetEvent(false);
                }

                // A zero-timeout check that returns at once if Resolve already ran before Wait.
                if (this.mre.WaitOne(TimeSpan.Zero))
                {
                    return;
                }
            }

            if (this.autoResolveTimeSpan.Ticks > 0)
            {
                // The job skips errors that are already resolved, so a manual Resolve is not
                // overwritten with retry false.
                JobFactory.Register(this.autoResolveTimeSpan, (o) =>
                {
                    NetErrorArgs error = o as NetErrorArgs;
                    if (error != null && !error.Resolved)
                    {
                        error.Resolve(false);
                    }
                }, this, null);

                // Waits 5 s past the auto-resolve span as a margin for the scheduled job to fire.
                this.mre.WaitOne(this.autoResolveTimeSpan.Add(DateTimeUtil.TS_SECONDS_05));
            }
            else
            {
                this.mre.WaitOne();
            }
        }

        #endregion

        #region ISerializer

        public override void Serialize(Builder builder)
        {
            builder.Write("method", this.method);
            builder.Write("detail", this.details.ToString());
            // When the error carries an exception, its header, message and trace are written.
            // Otherwise an empty string is written.
            builder.Write("detailEx", this.details.Ex == null ? string.Empty : ExceptionUtil.ToHeader(this.details.Ex) + Environment.NewLine + ExceptionUtil.ToMessage(this.details.Ex, false) + ExceptionUtil.ToTrace(this.details.Ex, false));
        }

        public override void Deserialize(Parser parser)
        {

        }

        #endregion
    }
}
