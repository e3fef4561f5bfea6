/*
 * Keeps a flat snapshot of a user's identity: id, network and network id, nickname, language,
 * country, email and platform. It is built from a live User through Copy, from a database row
 * through Read, or from a stream through Deserialize, and Serialize writes the same eight fields.
 * The properties are read-only, so outside subclasses these paths are the only way to set the
 * fields.
 */
using System;

using Drarorel.Data;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    [Serializable]
    public class UserInfo : Serializable, IDataReadable
    {
        protected long                  userID;
        protected NetworkType           network;
        protected string                networkID;
        protected string                nick;
        protected string                language;
        protected string                country;
        protected string                email;
        protected PlatformType          platform;

        public UserInfo()
        {
        }
        /// <summary>
        /// A null user makes Copy throw a NullReferenceException on its first line, because it
        /// reads u's members without a check.
        /// </summary>
        public UserInfo(User user)
        {
            Copy(user);
        }

        public long UserID
        {
            get { return userID; }
        }
        public NetworkType Network
        {
            get { return network; }
        }
        public String NetworkID
        {
            get { return networkID; }
        }
        public string Nick
        {
            get { return nick; }
        }
        public string Language
        {
            get { return language; }
        }
        public string Country
        {
            get { return country; }
        }
        public string Email
        {
            get { return email; }
        }
        public PlatformType Platform
        {
            get { return platform; }
        }

        public void Copy(User u)
        {
            this.userID     = u.UserID;
            this.network    = u.Network;
            this.networkID  = u.NetworkID;
            this.nick       = u.Nick;
            this.language   = u.Language;
            this.country    = u.GeoLocationAlpha3;
            // With no private profile, no email is stored.
            this.email      = (u.ProfilePrivate != null) ? u.ProfilePrivate.Email : null;
            // With no current platform, the value is stored as (PlatformType)0.
            this.platform   = (u.CurrentPlatform != null) ? u.CurrentPlatform.Type : 0;
        }
        /// <summary>
        /// Virtual, so a subclass can override it to read further columns.
        /// </summary>
        public virtual void Read(IDataReader reader)
        {
            userID      = reader.GetInt64("userID");
            network     = reader.GetEnum<NetworkType>("network");
            networkID   = reader.GetString("networkID");
            nick        = reader.GetString("nick");
            language    = reader.GetString("language", true);
            country     = reader.GetString("country", true);
            email       = reader.GetString("email");
            platform    = reader.GetEnum<PlatformType>("platform");
        }
        public override void Serialize(Builder builder)
        {
            // The keys written here are the same names that Read uses for database columns and
            // Deserialize uses for the stream.
            builder.Write("userID", userID);
            builder.Write("network", network);
            builder.Write("networkID", networkID);
            builder.Write("nick", nick);
            builder.Write("language", language);
            builder.Write("country", country);
            builder.Write("email", email);
            builder.Write("platform", platform);
        }
        public override void Deserialize(Parser parser)
        {
            userID      = parser.ReadInt64("userID");
            // The cast unboxes the object that the non-generic ReadEnum returns into the enum
            // type.
            network     = (NetworkType)parser.ReadEnum(typeof(NetworkType), "network");
            networkID   = parser.ReadString("networkID");
            nick        = parser.ReadString("nick");
            language    = parser.ReadString("language", true);
            country     = parser.ReadString("country", true);
            email       = parser.ReadString("email");
            // Platform is read last, matching the write order in Serialize.
            platform    = (PlatformType)parser.ReadEnum(typeof(PlatformType), "platform");
        }
    }
}
