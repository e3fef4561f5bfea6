/*
 * Plain holder for one job's settings, filled by JobsSection.
 */
using System;

namespace Drarorel.Threading.Configuration
{
    sealed class JobSection
    {
        public bool Enabled;
        public CustomBoolean Synchronized;
        public TimeSpan Interval;
        public TimeSpan Timeout;
    }
}
