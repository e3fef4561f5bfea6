namespace Drarorel.Threading
{
    using System;
    using Configuration;
    using Serialization;
    using Serialization.Json;
    using Runtime;
    using Utilities;
    using Diagnostics;

    /// <summary>
    /// Job whose enabled flag and interval are read from its configuration section on every run, so
    /// changes apply without re-registering.
    /// </summary>
    internal sealed class JobEntry : JobSimpleEntry
    {        
        #region Fields

        private readonly JobSection section;
        private readonly TimeSpan defaultInterval;

        private DateTime lastTime;
        private TimeSpan duration;
        private TimeSpan durationMax;

        #endregion

        #region Constructors

        internal JobEntry(string name, Action<object> handler, object state, TimeSpan interval)
            : base(name, handler, state, (long)interval.TotalMilliseconds)
        {
            this.section    = ConfigUtil.GetSection<JobsSection>(this.name).Find(name);
            this.defaultInterval = interval;
        }

        #endregion

        #region Properties

        internal bool Enabled
        {
            get
            {
                return this.section.Enabled;
            }
        }

        internal TimeSpan Interval
        {
            get
            {
                // A zero configured interval means "not set" and falls back to the interval given
                // at construction.
                return this.section.Interval == TimeSpan.Zero ? this.defaultInterval : this.section.Interval;
            }
        }

        internal DateTime LastTime
        {
            get
            {
                return this.lastTime;
            }
        }

        #endregion

        #region Methodss

        internal override void OnPerform()
        {
            // An entry disposed before its run is neither run nor rescheduled.
            if (this.Canceled)
                return;
            DateTime start = DateTime.UtcNow;
            // A disabled job still runs this method so it stays scheduled; only the handler is
            // skipped and the measured duration is near zero.
            if (this.Enabled == true)
                base.OnPerform();
            this.duration = DateTime.UtcNow.Subtract(start);

            this.lastTime = DateTime.UtcNow;
            // Keeps the longest run since the last Clean; reset by Clean.
            if (this.duration > this.durationMax)
                this.durationMax = this.duration;
            PerfCounter.Increment("job", this.Name, this.duration);

            // schedule next run after the rest of the interval
            TimeSpan rest = this.Interval - this.duration;
            // Next run is due one interval after this run started, e.g. interval 60s and run took
            // 15s gives due in 45s; a run longer than the interval is due immediately. This
            // overwrites the cancel flag set by the base OnPerform, so an entry disposed while its
            // handler runs is still rescheduled.
            this.priority = DateTime.UtcNow.Add(rest <= TimeSpan.Zero ? TimeSpan.Zero : rest).Ticks;
        }

        public override void Clean()
        {
            this.duration   = TimeSpan.Zero;
            this.durationMax = TimeSpan.Zero;
        }

        public override string ToString(bool formated)
        {
            using (JsonBuilder builder = InstanceProvider.Get<JsonBuilder>())
            {
                builder.WriteStartObject(null);
                builder.Write("enabled", this.Enabled);
                builder.Write("interval", DateTimeUtil.ToString(this.Interval));
                builder.Write("time", DateTimeUtil.ToString(this.LastTime));
                // Formatted output wraps only the duration in bold tags for display in HTML.
                builder.Write("duration", !formated ? DateTimeUtil.ToString(this.duration) : "<b>" + DateTimeUtil.ToString(this.duration) + "</b>");
                // State is written only when it can serialize itself; other state objects are left
                // out.
                ISerializable serializable = this.state as ISerializable;
                if (serializable != null)
                    builder.Write("state", serializable);
                builder.WriteEndObject();
                return builder.ToString();
            }
        }

        #endregion
    }
}
