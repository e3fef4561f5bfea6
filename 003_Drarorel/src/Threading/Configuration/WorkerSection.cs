/*
 * Per-worker settings with defaults of -1 threads, a queue limit of 1000 and a 90-second timeout.
 */
using System;

namespace Drarorel.Threading.Configuration
{
    sealed class WorkerSection
    {
        /// <summary>
        /// False by default in this class. Find and Parse in WorkersSection set it to true unless
        /// the configuration says otherwise.
        /// </summary>
        public bool Enabled;
        public int Threads = -1;
        public int QueueLimit = 1000;
        public TimeSpan Timeout = TimeSpan.FromSeconds(90);
    }
}
