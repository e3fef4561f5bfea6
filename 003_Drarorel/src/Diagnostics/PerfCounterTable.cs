/*
 * Holds a table of performance counters keyed by ordinal string comparison and remembers when the
 * table was created or last cleared. It also provides a small stopwatch struct that measures
 * elapsed UTC ticks.
 */
#region Using directives

using System;
using Drarorel.Collections;

#endregion

namespace Drarorel.Diagnostics {
    public sealed class PerfCounterTable : SyncTable<String, PerfCounter> {
        private DateTime startTime;

        public PerfCounterTable()
            : base(10, StringComparer.Ordinal) {
            this.startTime = DateTime.UtcNow;
        }

        public DateTime StartTime {
            get { return startTime; }
        }

        public void ClearTable() {
            // The start time is reset together with the clearing, so StartTime marks when the
            // current set of counters began.
            this.startTime = DateTime.UtcNow;
            this.Clear();
        }
    }

    /// <summary>
    /// A default Stopwatch has start 0, so its readings count from DateTime.MinValue; obtain one
    /// through Start instead.
    /// </summary>
    public struct Stopwatch {
        private long start;

        #region Methods

        public static Stopwatch Start() {
            Stopwatch stopwatch;
            stopwatch.start = DateTime.UtcNow.Ticks;
            return stopwatch;
        }

        public double ToMilliseconds() {
            // There are 10,000 ticks in a millisecond, so 25,000 elapsed ticks give 2.5.
            return (DateTime.UtcNow.Ticks - start) / 10000.0;
        }

        public TimeSpan ToDuration() {
            return TimeSpan.FromTicks(DateTime.UtcNow.Ticks - start);
        }

        public Int64 ToDurationTicks() {
            return (DateTime.UtcNow.Ticks - start);
        }

        public TimeSpan Restart() {
            // The duration is read before start is reset, so the returned span runs up to the
            // moment of the restart.
            TimeSpan ret = ToDuration();
            start = DateTime.UtcNow.Ticks;
            return ret;
        }

        #endregion

        public override String ToString() {
            return Drarorel.Utilities.DateTimeUtil.ToString(ToDuration());
        }
    }
}
