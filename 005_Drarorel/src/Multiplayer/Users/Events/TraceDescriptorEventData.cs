namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Principal;
    using Drarorel.Serialization;
    using Drarorel.Tracing;

    using System;

    /// <summary>
    /// Represents a trace descriptor event data
    /// </summary>
    [Serializable]
    public sealed class TraceDescriptorEventData : TraceDescriptor, IEventData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TraceDescriptorEventData"/> class.
        /// </summary>
        public TraceDescriptorEventData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceDescriptorEventData"/> class.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        public TraceDescriptorEventData(TraceDescriptor descriptor)
            : base(descriptor)
        {
        }
    }
}
