namespace Drarorel.Multiplayer.Servers
{
    using Drarorel.Collections;
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    using System;

    /// <summary>
    /// Represents a content dilivery network
    /// </summary>
    public class CdnDescriptor : Serializable
    {
        #region Fields
        
        /// <summary>
        /// Unique cdn descriptor identifier
        /// </summary>
        private int id;

        /// <summary>
        /// Unique cdn descriptor key
        /// </summary>
        private string key;

        /// <summary>
        /// CDN uri
        /// </summary>
        private string uri;

        /// <summary>
        /// CDN enabled
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Profile
        /// </summary>
        private CustomTable profile;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CdnDescriptor"/> class.
        /// </summary>
        public CdnDescriptor()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CdnDescriptor"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="uri">The URI.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <param name="profile">The profile.</param>
        /// <exception cref="System.ArgumentNullException">key</exception>
        public CdnDescriptor(string key, string uri, bool enabled, CustomTable profile = null)
        {
            // The key is required, and an empty key is rejected as well as a null one.
            if(StringUtil.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // This constructor does not set the id, which stays 0; only the Key setter derives it.
            this.key = key;
            this.uri = uri;
            this.enabled = enabled;
            this.profile = profile;
        }

        /// <summary>
        /// The copy takes the id, key, uri and enabled flag but not the profile, which is left
        /// null.
        /// </summary>
        protected CdnDescriptor(CdnDescriptor descriptor)
        {
            id = descriptor.id;
            key = descriptor.key;
            uri = descriptor.uri;
            enabled = descriptor.enabled;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a unique cdn descriptor identifier
        /// </summary>
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Gets or sets a unique descriptor key
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
                // Setting the key also replaces the id with a hash of the key, so an id assigned
                // earlier is lost. A null key throws here.
                id = key.ToHashCode(true);
            }
        }

        /// <summary>
        /// Gets a CDN uri
        /// </summary>
        public string Uri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        /// <summary>
        /// Gets a CDN enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a cdn descriptor profile
        /// </summary>
        public CustomTable Profile
        {
            get
            {
                return profile;
            }
            set
            {
                profile = value;
            }
        }

        #endregion

        #region Serializeable implementation

        /// <summary>
        /// Serialize object to the builder
        /// </summary>
        /// <param name="builder">The builder that serializes object.</param>
        public override void Serialize(Builder builder)
        {
            // The write order differs from the field order but matches the read order in
            // Deserialize, which looks each value up by name.
            builder.Write("id", id);
            builder.Write("key", key);
            builder.Write("enabled", enabled);
            builder.Write("uri", uri);
            builder.Write("profile", profile);
        }

        /// <summary>
        /// Deserialize object from the parser
        /// </summary>
        /// <param name="parser">The parser that deserializes object.</param>
        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt32("id");
            key = parser.ReadString("key", false);
            enabled = parser.ReadBoolean("enabled");
            uri = parser.ReadString("uri", false);
            // A missing profile comes back as null.
            profile = parser.ReadTable("profile", null);
        }
        #endregion
    }
}
