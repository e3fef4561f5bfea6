/*
 * Wraps a value with a version number and a not-modified flag, written and read in the order flag,
 * version, value. Value is read through Read<T>, so T needs a parameterless constructor.
 */
using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    [Serializable]
    public class VersionedEntity<T> : Serializable where T : ISerializable, new()
    {
        /// <summary>
        /// The field name differs from its serialized key notModified; the key is what stored data
        /// uses.
        /// </summary>
        protected bool notModifed;
        protected int version;
        protected T value;

        public VersionedEntity() { }

        public VersionedEntity(bool notModified, int version, T value)
        {
            // Set through the property, which writes the same field.
            this.NotModified = notModified;
            this.version = version;
            this.value = value;
        }

        public bool NotModified
        {
            get { return this.notModifed; }
            set { this.notModifed = value; }
        }

        public int Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        public T Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("notModified", this.notModifed);
            builder.Write("version", this.version);
            builder.Write("value", this.value);
        }

        public override void Deserialize(Parser parser)
        {
            this.notModifed = parser.ReadBoolean("notModified");
            this.version = parser.ReadInt32("version");
            this.value = parser.Read<T>("value");
        }
    }
}
