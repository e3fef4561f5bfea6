namespace Drarorel.Multiplayer.Servers.Events
{
    using Drarorel.Multiplayer.Games;
    using Drarorel.Principal;
    using Drarorel.Serialization;


    /// <summary>
    /// Represents a CDN modified event
    /// </summary>
    public class CdnModifiedEventData : IEventData
    {
        #region Fields

        /// <summary>
        /// Cdn descriptor
        /// </summary>
        private VersionedContent<CdnDescriptor> descriptor;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CdnModifiedEventData"/> class.
        /// </summary>
        public CdnModifiedEventData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CdnModifiedEventData"/> class.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        public CdnModifiedEventData(VersionedContent<CdnDescriptor> descriptor)
        {
            // Event the server sends when a content-delivery descriptor changes. The descriptor is
            // wrapped together with its version.
            this.descriptor = descriptor;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a CDN descriptor
        /// </summary>
        public VersionedContent<CdnDescriptor> Descriptor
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
            descriptor = parser.Read<VersionedContent<CdnDescriptor>>("descriptor");
        }

        #endregion
    }
}
