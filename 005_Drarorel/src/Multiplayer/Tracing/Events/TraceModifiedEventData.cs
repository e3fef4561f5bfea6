namespace Drarorel.Multiplayer.Tracing.Events
{
    using Drarorel.Multiplayer.Games;
    using Drarorel.Principal;
    using Drarorel.Serialization;
    using Drarorel.Tracing;


    /// <summary>
    /// Represents a trace modified event
    /// </summary>
    public class TraceModifiedEventData : IEventData
    {
        #region Fields

        /// <summary>
        /// Trace descriptor
        /// </summary>
        private VersionedContent<TraceDescriptor> descriptor;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModifiedEventData"/> class.
        /// </summary>
        public TraceModifiedEventData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModifiedEventData"/> class.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        public TraceModifiedEventData(VersionedContent<TraceDescriptor> descriptor)
        {
            // Event the server sends when a trace descriptor changes. The descriptor is wrapped
            // together with its version.
            this.descriptor = descriptor;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a trace descriptor
        /// </summary>
        public VersionedContent<TraceDescriptor> Descriptor
        {
            get
            {
                return descriptor;
            }
        }
        #endregion

        #region Implementation of ISerializable

        public void Serialize(Builder builder)
        {
            builder.Write("descriptor", descriptor);
        }

        public void Deserialize(Parser parser)
        {
            // The whole versioned wrapper is read under the single key "descriptor".
            descriptor = parser.Read<VersionedContent<TraceDescriptor>>("descriptor");
        }

        #endregion
    }
}
