using System;
using System.Threading;
using Drarorel.Collections;

namespace Drarorel.Diagnostics
{
    /// <summary>
    /// Counts calls and their time per category and name (e.g. "worker", a worker's name), for
    /// the diagnostics pages. H_Rps is calls per second since the first call, H_Duration the mean
    /// time of a call.
    /// </summary>
    public sealed class PerfCounter
    {
        private static readonly SyncTable<string, PerfCounterTable> categories = new SyncTable<string, PerfCounterTable>(10, StringComparer.Ordinal);

        private readonly DateTime created = DateTime.UtcNow;
        private long count;
        private long ticks;

        public long Count { get { return Interlocked.Read(ref count); } }

        public float H_Rps
        {
            get
            {
                double seconds = (DateTime.UtcNow - created).TotalSeconds;
                return seconds <= 0 ? 0f : (float)(Count / seconds);
            }
        }

        public TimeSpan H_Duration
        {
            get
            {
                long n = Count;
                return n == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(Interlocked.Read(ref ticks) / n);
            }
        }

        public static void Increment(string category, string name, int times = 1)
        {
            Interlocked.Add(ref GetOrAdd(category, name).count, times);
        }

        /// <summary>One call that began at start (UTC) and ends now.</summary>
        public static void Increment(string category, string name, DateTime start)
        {
            Increment(category, name, DateTime.UtcNow - start);
        }

        public static void Increment(string category, string name, TimeSpan duration)
        {
            PerfCounter counter = GetOrAdd(category, name);
            Interlocked.Add(ref counter.ticks, duration.Ticks);
            Interlocked.Increment(ref counter.count);
        }

        /// <summary>The counter, or null where nothing was counted under the name yet.</summary>
        public static PerfCounter GetCounterEntry(string category, string name)
        {
            PerfCounterTable table = categories.GetValue(category);
            return table == null ? null : table.GetValue(name);
        }

        /// <summary>Drops every counter, at the end of the application.</summary>
        public static void Destroy()
        {
            categories.Clear();
        }

        private static PerfCounter GetOrAdd(string category, string name)
        {
            PerfCounterTable table;
            PerfCounter counter;
            lock (categories.SyncRoot)
            {
                if (!categories.TryGetValue(category, out table)) categories.Add(category, table = new PerfCounterTable());
                if (!table.TryGetValue(name, out counter)) table.Add(name, counter = new PerfCounter());
            }
            return counter;
        }
    }
}
