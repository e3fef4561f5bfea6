/*
 * Runs a named handler repeatedly on a System.Threading.Timer. Its interval, enabled state and
 * flags come from the jobs configuration section matched by name, with the constructor values used
 * where the section leaves them unset. Each tick stops the timer, runs the handler, records how
 * long it took and then sets the next delay, so runs of one job never overlap. A configuration
 * listener resets the timer when the configured interval changes. The same object also renders
 * itself as a JSON status record.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Serialization.Json;
using Drarorel.Threading.Configuration;
using Drarorel.Utilities;

namespace Drarorel.Threading
{
    public sealed class Job<T> : JobModel, IJobEntry
    {
        private readonly string name;
        private Timer timer;
        private readonly Action<T> handler;
        private readonly JobSection section;
        /// <summary>
        /// The interval the timer was last set to; OnConfigChanged compares it with the current
        /// Interval to detect a configuration change.
        /// </summary>
        private TimeSpan stateInterval;
        private readonly TimeSpan defaultInterval;
        private DateTime lastTime;
        private readonly T state;

        private TimeSpan duration;
        private TimeSpan durationMax;

        #region --- Constructors ---

        internal Job(String name, Action<T> handler, T state, TimeSpan dueInterval, TimeSpan defaultInterval, JobFlags defaultFlags)
            : base(name, (long)defaultInterval.TotalMilliseconds, defaultFlags)
        {
            this.name = name;
            this.handler = handler;
            this.section = ConfigUtil.GetSection<JobsSection>().Find(this.name);
            this.defaultInterval = defaultInterval;
            this.state = state;

            // The first run comes after dueInterval, or after Interval when dueInterval is zero;
            // OnTimerElapsed replaces both values after each run.
            this.timer = new Timer(OnTimerElapsed, state, dueInterval != TimeSpan.Zero ? dueInterval : this.Interval, this.Interval);
            this.stateInterval = this.Interval;

            ConfigUtil.AddListener(OnConfigChanged);
        }

        #endregion

        #region --- Properties ---

        public String Name
        {
            get { return name; }
        }

        /// <summary>
        /// These members hide the JobModel members of the same name, so code holding a JobModel
        /// reference reads the base priority and cancel state instead.
        /// </summary>
        public Int64 Priority
        {
            get { return 0L; }
        }

        public Boolean Canceled { get { return false; } }

        internal Boolean Enabled
        {
            get { return this.section.Enabled; }
        }

        internal TimeSpan Interval
        {
            // A zero configured interval counts as unset, so the constructor default applies.
            get { return this.section.Interval == TimeSpan.Zero ? this.defaultInterval : this.section.Interval; }
        }

        internal Boolean Synchronized
        {
            // A section flagged Undefined defers to the constructor flags; otherwise the section
            // alone decides.
            get { return this.section.Is(JobFlags.Undefined) ? this.flags.Has(JobFlags.Synchronized) : this.section.Is(JobFlags.Synchronized); }
        }

        internal Boolean IsAsyncProcessing
        {
            // Unlike Synchronized, an Undefined section yields false here rather than falling back
            // to the constructor flags.
            get { return this.section.Is(JobFlags.Undefined) ? false : this.section.Is(JobFlags.AsyncProcessing); }
        }

        internal DateTime LastTime
        {
            get { return this.lastTime; }
        }

        public Int32 Position { get; set; }

        #endregion


        #region --- Methods ---

        ~Job()
        {
            this.Dispose();
        }

        /// <summary>
        /// The timer is released and the field nulled; OnTimerElapsed and OnConfigChanged both
        /// check for null before using it.
        /// </summary>
        public void Dispose()
        {
            if (this.timer != null) this.timer.Dispose();
            this.timer = null;
        }

        private void OnConfigChanged()
        {
            // The timer is reset only when the effective interval differs from the last one
            // applied, and the new wait starts from now.
            if (this.timer != null && this.stateInterval != this.Interval)
            {
                this.stateInterval = this.Interval;
                this.timer.Change(this.Interval, this.Interval);
            }
        }

        private void OnTimerElapsed(Object state)
        {
            // A disabled job skips the run but leaves the timer as it is, so a later tick notices
            // when the job is enabled again.
            if (!this.Enabled) return;

            // Stopping the timer before the handler runs keeps a slow handler from overlapping the
            // next tick.
            if (this.timer != null) this.timer.Change(-1, -1);
            DateTime startTime = DateTime.UtcNow;
            try
            {
                this.handler(this.state);
            }
            catch (Exception exc)
            {
                Logger.WriteError(exc, "job." + name);
            }
            this.duration = (DateTime.UtcNow.Subtract(startTime));
            PerfCounter.Increment("job", this.Name, duration);
            if (duration > durationMax) durationMax = duration;

            this.lastTime = DateTime.UtcNow;
            // Synchronized jobs subtract the run time so that starts stay about one interval
            // apart. With a 10 s interval and a 3 s run, the next tick comes 7 s later; otherwise
            // a full 10 s passes after the run ends. A run longer than the interval clamps to
            // zero, which means an immediate rerun.
            TimeSpan tmpInterval = this.Synchronized ? this.Interval - duration : this.Interval;
            if (tmpInterval <= TimeSpan.Zero) tmpInterval = TimeSpan.Zero;
            // A local copy is used because Dispose can null the field on another thread; a timer
            // disposed in between throws ObjectDisposedException, which is ignored.
            Timer currentTimer = this.timer;
            if (currentTimer != null)
            {
                try { currentTimer.Change(tmpInterval, tmpInterval); }
                catch (ObjectDisposedException) { }
            }
        }

        /// <summary>
        /// Job instances are driven by their own timer, and JobFactory keeps them in its table
        /// rather than its heap queue, so the queue callbacks are not supported.
        /// </summary>
        public override void Process(DateTime started)
        {
            throw new NotSupportedException();
        }
        public override void Processed(DateTime started)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resets the recorded last and peak run durations.
        /// </summary>
        public override void Clean()
        {
            this.duration = TimeSpan.Zero;
            this.durationMax = TimeSpan.Zero;
        }

        public override String ToString()
        {
            return ToString(false);
        }

        public override String ToString(Boolean formated)
        {
            // Writes one JSON object. formated wraps the duration in <b> tags, and the state is
            // included only when it implements ISerializable.
            using (JsonBuilder builder = InstanceProvider.Get<JsonBuilder>())
            {
                builder.WriteStartObject();
                builder.Write("enabled", this.Enabled);
                builder.Write("synchronized", this.Synchronized);
                builder.Write("interval", DateTimeUtil.ToString(this.Interval));
                builder.Write("time", DateTimeUtil.ToString(this.LastTime));
                builder.Write("duration", formated ? "<b>" + DateTimeUtil.ToString(this.duration) + "</b>" : DateTimeUtil.ToString(this.duration));
                ISerializable sstate = this.state as ISerializable;
                if (sstate != null) builder.Write("state", sstate);

                builder.WriteEndObject();
                return builder.ToString();
            }
        }

        #endregion
    }
}
