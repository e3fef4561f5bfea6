namespace Drarorel.Multiplayer.Storages
{
    using Drarorel.Serialization;

    using System;

    /// <summary>
    /// Metadata for one storage section: its id, key, item count, index, database size and
    /// expiration.
    /// </summary>
    public class StorageSection : Serializable, IEntity<int>
    {
        #region Fields

        private int id;
        private string key;
        private long index;
        private long count;
        private long databaseSize;
        private TimeSpan expiration;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageSection"/> class.
        /// </summary>
        public StorageSection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageSection"/> class.
        /// </summary>
        /// <param name="sectionID">The section ID.</param>
        /// <param name="key">The key.</param>
        /// <param name="count">The count.</param>
        /// <param name="indexer">The indexer.</param>
        /// <param name="databaseSize">Size of the database.</param>
        /// <param name="expiration">The expiration.</param>
        public StorageSection(int sectionID, string key, long count, long indexer, long databaseSize, TimeSpan expiration)
        {
            // The indexer argument goes into Index; note that count comes before indexer in the
            // parameter list.
            id = sectionID;
            this.key = key;
            this.count = count;
            index = indexer;
            this.databaseSize = databaseSize;
            this.expiration = expiration;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the section ID.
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
        /// Gets or sets the key.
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
            }
        }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        public long Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }

        /// <summary>
        /// Gets or sets the indexer.
        /// </summary>
        public long Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the database.
        /// </summary>
        public long DatabaseSize
        {
            get
            {
                return databaseSize;
            }
            set
            {
                databaseSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the expiration.
        /// </summary>
        public TimeSpan Expiration
        {
            get
            {
                return expiration;
            }
            set
            {
                expiration = value;
            }
        }
        #endregion

        #region Overrides of Serializable

        /// <summary>
        /// Serialize object to the builder
        /// </summary>
        /// <param name="builder">The builder that serializes object.</param>
        public override void Serialize(Builder builder)
        {
            // The key is written under "key".
            builder.Write("id", id);
            builder.Write("key", key);
            builder.Write("count", count);
            builder.Write("index", index);
            builder.Write("databaseSize", databaseSize);
            builder.Write("expiration", expiration);
        }

        /// <summary>
        /// Deserialize object from the parser
        /// </summary>
        /// <param name="parser">The parser that deserializes object.</param>
        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt32("id");
            // The key is read from "key", the same field that Serialize writes.
            key = parser.ReadString("key", false);
            count = parser.ReadInt64("count");
            index = parser.ReadInt64("index");
            databaseSize = parser.ReadInt64("databaseSize");
            expiration = parser.ReadTimeSpan("expiration");
        }

        #endregion
    }
}
