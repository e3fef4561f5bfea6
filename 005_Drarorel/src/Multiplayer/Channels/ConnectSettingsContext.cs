/*
 * Bundles a client's connection settings as freely settable properties and converts them through
 * the Builder/Parser contract. The settings are platform, language, domain, device, versions, game
 * and setting keys, session, guest and stage identifiers, a NetworkIdentifier, flags and a
 * property table. Callers set the properties, then Serialize writes all fourteen fields under
 * camelCase names. Deserialize reads the same names back and replaces every field. No property
 * validates its input.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Principal;
using Drarorel.Collections;
using Drarorel.Multiplayer.Users;
using PlatformType = Drarorel.Multiplayer.Users.PlatformType;

namespace Drarorel.Multiplayer.Channels
{
    public class ConnectSettingsContext : Serializable
    {
        private PlatformType platform;
        private string language;
        private string domain;
        private string device;
        private string clientVersion;
        private int version;
        
        private string gameKey;
        private string settingKey;

        private string sessionID;
        private long guestID;
        private short stageID;

        private NetworkIdentifier nid;

        private ConnectSettingsFlags flags;
        private CustomTable props;

        public ConnectSettingsContext()
        {
        }

        public PlatformType Platform { get { return platform; } set { platform = value; } }
        public string Language { get { return language; } set { language = value; } }
        public string Domain { get { return domain; } set { domain = value; } }
        public string Device { get { return device; } set { device = value; } }
        public string ClientVersion { get { return clientVersion; } set { clientVersion = value; } }
        public int Version { get { return version; } set { version = value; } }

        public string GameKey { get { return gameKey; } set { gameKey = value; } }
        public string SettingKey { get { return settingKey; } set { settingKey = value; } }

        public string SessionID { get { return sessionID; } set { sessionID = value; } }
        public long GuestID { get { return guestID; } set { guestID = value; } }
        public short StageID { get { return stageID; } set { stageID = value; } }

        public NetworkIdentifier Nid { get { return nid; } set { nid = value; } }

        public ConnectSettingsFlags Flags { get { return flags; } set { flags = value; } }
        public CustomTable Props { get { return props; } set { props = value; } }

        /// <summary>
        /// Each name written here must match the name Deserialize reads. The literals equal
        /// BaseKeys values such as GuestID and StageID but do not reference them.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            builder.Write("platform", platform);
            builder.Write("language", language);
            builder.Write("domain", domain);
            builder.Write("device", device);
            builder.Write("clientVersion", clientVersion);
            builder.Write("version", version);
            builder.Write("gameKey", gameKey);
            builder.Write("settingKey", settingKey);
            builder.Write("sessionID", sessionID);
            builder.Write("guestID", guestID);
            builder.Write("stageID", stageID);
            builder.Write("nid", nid);
            builder.Write("flags", flags);
            builder.Write("props", props);
        }

        public override void Deserialize(Parser parser)
        {
            // Enums are read by passing their Type and casting the result. PlatformType here is
            // the alias from the using directives, which points at
            // Drarorel.Multiplayer.Users.PlatformType.
            platform = (PlatformType)parser.ReadEnum(typeof(PlatformType), "platform");
            language = parser.ReadString("language", false);
            domain = parser.ReadString("domain", false);
            device = parser.ReadString("device", false);
            clientVersion = parser.ReadString("clientVersion", false);
            // Each numeric field is read with the reader for its declared type: Int32 for version,
            // Int64 for guestID and Int16 for stageID.
            version = parser.ReadInt32("version");
            gameKey = parser.ReadString("gameKey", false);
            settingKey = parser.ReadString("settingKey", false);
            sessionID = parser.ReadString("sessionID", false);
            guestID = parser.ReadInt64("guestID");
            stageID = parser.ReadInt16("stageID");
            // The network identifier is read through the generic Read<T>, while the other fields
            // use typed readers.
            nid = parser.Read<NetworkIdentifier>("nid");
            flags = (ConnectSettingsFlags)parser.ReadEnum(typeof(ConnectSettingsFlags), "flags");
            props = parser.ReadTable("props", null);
        }
    }
}
