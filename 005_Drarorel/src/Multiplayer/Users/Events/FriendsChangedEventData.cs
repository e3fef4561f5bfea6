namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Principal;
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// Represents an event data of friends changing state in the list of favorites.
    /// </summary>
    [Serializable]
    public sealed class FriendsChangedEventData : Serializable, IEventData
    {
        #region Fields

        /// <summary>
        /// Network type
        /// </summary>
        private NetworkType network;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FriendsChangedEventData"/> class.
        /// </summary>
        public FriendsChangedEventData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FriendsChangedEventData"/> class.
        /// </summary>
        /// <param name="network">The network type.</param>
        public FriendsChangedEventData(NetworkType network)
        {
            // The event carries only the network on which the friends changed, not the friends
            // themselves.
            this.network = network;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets a network type.
        /// </summary>
        public NetworkType Network
        {
            get
            {
                return network;
            }
        }
        #endregion

        #region Implementation of ISerializable

        /// <summary>
        /// Serialize object to the builder
        /// </summary>
        /// <param name="builder">The builder that serializes object.</param>
        public override void Serialize(Builder builder)
        {
            builder.Write("network", this.network);
        }

        /// <summary>
        /// Deserialize object from the parser
        /// </summary>
        /// <param name="parser">The parser that deserializes object.</param>
        public override void Deserialize(Parser parser)
        {
            // The network is read back as an enum value under the key "network".
            this.network = (NetworkType)parser.ReadEnum(typeof(NetworkType), "network");
        }
        #endregion
    }
}
