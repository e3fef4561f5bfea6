/*
 * Wraps a value of T with an integer version and a not-modified flag, and serializes all three
 * under fixed keys in the same order they are read back.
 */
namespace Drarorel.Results
{
    using System;

    using Drarorel.Serialization;

    #region VersionedEntity<T>
    [Serializable]
    public class VersionedEntity<T> : Serializable
        where T : ISerializable, new()
    {
        protected bool notModifed;
        protected int version;
        protected T value;

        public VersionedEntity() : base() { }
        public VersionedEntity(bool notModified, int version, T value) : base()
        {
            NotModified = notModified;
            this.version = version;
            this.value = value;
        }

        public bool NotModified
        {
            get { return notModifed; }
            set { notModifed = value; }
        }

        public int Version
        {
            get { return version; }
            set { version = value; }
        }

        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        #region ISerializable
        public override void Serialize(Builder builder)
        {
            builder.Write("notModified", notModifed);
            builder.Write("version", version);
            // The value is written even when the not-modified flag is set; nothing here skips it.
            builder.Write("value", value);
        }

        public override void Deserialize(Parser parser)
        {
            notModifed = parser.ReadBoolean("notModified");
            version = parser.ReadInt32("version");
            // Keys and order here must match Serialize for a round trip.
            value = parser.Read<T>("value");
        }
        #endregion
    }
    #endregion
}
