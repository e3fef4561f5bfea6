/*
 * Defines two small version records: ContentVersion pairs a content key with its version number,
 * and VersionSettings pairs a client identifier with an entity version. Both write and read their
 * two fields in the same order under fixed keys.
 */
using System;

using Drarorel.Serialization;

namespace Drarorel.Multiplayer
{
    public class ContentVersion : Serializable
    {
        private string key;
        private int version;

        /// <summary>
        /// The parameterless constructor leaves key null and version 0 until Deserialize or the
        /// setters fill them.
        /// </summary>
        public ContentVersion()
        {
        }
        public ContentVersion(string key, int version)
        {
            this.key = key;
            this.version = version;
        }

        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        public int Version
        {
            get { return version; }
            set { version = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("key", key);
            builder.Write("version", version);
        }
        public override void Deserialize(Parser parser)
        {
            key = parser.ReadString("key");
            version = parser.ReadInt32("version");
        }
    }
    /// <summary>
    /// The entity field is serialized under the key "version", not "entity", so anything reading
    /// the stream must use that name.
    /// </summary>
    public class VersionSettings : Serializable
    {
        private string client;
        private int entity;

        public VersionSettings()
        {
        }
        public VersionSettings(string client, int entity)
        {
            this.client = client;
            this.entity = entity;
        }

        public string Client
        {
            get { return client; }
            set { client = value; }
        }
        public int Entity
        {
            get { return entity; }
            set { entity = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("client", client);
            builder.Write("version", entity);
        }
        public override void Deserialize(Parser parser)
        {
            client = parser.ReadString("client");
            entity = parser.ReadInt32("version");
        }
    }
}
