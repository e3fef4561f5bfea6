/*
 * Tracks one platform a user plays on: its type, when the user was first and last seen there,
 * total active time and active days, a free-form profile, and a client version. Read fills it from
 * a database row and Deserialize from a stream. Serialize and Deserialize both branch on the
 * protocol version: streams at V040500 or later carry clientVersion and older ones do not. The
 * matching branches of the two methods must stay in step.
 */
using System;

using Drarorel.Data;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    public class UserPlatform : Serializable, IDataReadable
    {
        #region ..fields..
        private PlatformType type;
        private DateTime createTime;
        private DateTime accessTime;
        private TimeSpan activeTime;
        private short activeDays;
        private Unknown profile;
        [NonSerialized]
        private int clientVersion;
        #endregion

        public UserPlatform()
        {
        }
        /// <summary>
        /// A new record starts with creation and access set to the same UtcNow instant and counts
        /// the first day as active, while activeTime stays at zero.
        /// </summary>
        public UserPlatform(PlatformType type)
        {
            this.type = type;
            createTime = accessTime = DateTime.UtcNow;
            activeDays = 1;
        }

        public void Read(IDataReader reader)
        {
            // The type comes from the column "platformID", while the stream uses the key "type".
            type = reader.GetEnum<PlatformType>("platformID");
            createTime = reader.GetDateTime("createTime");
            accessTime = reader.GetDateTime("accessTime");
            // The column holds whole seconds, which are turned into a TimeSpan; for example, 5400
            // becomes 1 hour 30 minutes.
            activeTime = TimeSpan.FromSeconds(reader.GetInt64("activeTime"));
            activeDays = reader.GetInt16("activeDays");
            clientVersion = reader.GetInt32("clientVersion");
            profile = reader.GetUnknown("profile");
        }

        public PlatformType Type
        {
            get { return type; }
            set { type = value; }
        }
        public DateTime CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }
        public DateTime AccessTime
        {
            get { return accessTime; }
            set { accessTime = value; }
        }
        public TimeSpan ActiveTime
        {
            get { return activeTime; }
            set { activeTime = value; }
        }
        public short ActiveDays
        {
            get { return activeDays; }
            set { activeDays = value; }
        }
        public Unknown Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        public int ClientVersion
        {
            get { return clientVersion; }
            set { clientVersion = value; }
        }

        public void OnNotificationTokenCreated(string token)
        {
        }
        public void OnNotificationTokenInvalidated(string token, string reason)
        {
        }

        public override void Serialize(Builder builder)
        {
            // Both branches write the fields in the same order, except that the newer one puts
            // clientVersion between activeDays and profile.
            if (builder.Version >= VersionInfo.V040500)
            {
                builder.Write("type", type);
                builder.Write("createTime", createTime);
                builder.Write("accessTime", accessTime);
                builder.Write("activeTime", activeTime);
                builder.Write("activeDays", activeDays);
                builder.Write("clientVersion", clientVersion);
                builder.Write("profile", profile);
            }
            else //compatibility<1>
            {
                // Older streams omit clientVersion, so this order must match the six reads in the
                // else branch of Deserialize.
                builder.Write("type", type);
                builder.Write("createTime", createTime);
                builder.Write("accessTime", accessTime);
                builder.Write("activeTime", activeTime);
                builder.Write("activeDays", activeDays);
                builder.Write("profile", profile);
            }
        }
        public override void Deserialize(Parser parser)
        {
            if (parser.Version >= VersionInfo.V040500)
            {
                type = (PlatformType)parser.ReadEnum(typeof(PlatformType), "type");
                createTime = parser.ReadDateTime("createTime");
                accessTime = parser.ReadDateTime("accessTime");
                activeTime = parser.ReadTimeSpan("activeTime");
                activeDays = parser.ReadInt16("activeDays");
                clientVersion = parser.ReadInt32("clientVersion");
                profile = parser.ReadUnknown("profile");
            }
            else //compatibility<1>
            {
                // For an older stream clientVersion is not read and keeps its current value, which
                // is 0 on a new instance.
                type = (PlatformType)parser.ReadEnum(typeof(PlatformType), "type");
                createTime = parser.ReadDateTime("createTime");
                accessTime = parser.ReadDateTime("accessTime");
                activeTime = parser.ReadTimeSpan("activeTime");
                activeDays = parser.ReadInt16("activeDays");
                profile = parser.ReadUnknown("profile");
            }
        }
    }
}
