/*
 * Extends the base user record with a compatibility status, which goes on the wire only from
 * protocol version V040400 onward. The base fields are always handled first, so the extra field
 * follows them.
 */
using System;

using Drarorel.Multiplayer.Users;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Friends
{
    public class UserFriend : UserBase
    {
        private UserFriendCompatibilityStatus compatibilityStatus;

        public UserFriend()
        {
        }
        public UserFriend(UserBase user)
            :base(user)
        {
        }

        public UserFriendCompatibilityStatus CompatibilityStatus
        {
            get { return compatibilityStatus; }
            set { compatibilityStatus = value; }
        }

        public override void Deserialize(Parser parser)
        {
            base.Deserialize(parser);
            // Streams older than V040400 have no such field, so compatibilityStatus keeps its
            // current value, which is the enum default on a fresh instance.
            if (parser.Version >= VersionInfo.V040400)
            {
                compatibilityStatus = (UserFriendCompatibilityStatus)parser.ReadEnum(typeof(UserFriendCompatibilityStatus), "cmpbltStatus");
            }
        }
        public override void Serialize(Builder builder)
        {
            base.Serialize(builder);
            if (builder.Version >= VersionInfo.V040400)
            {
                builder.Write("cmpbltStatus", compatibilityStatus);
            }
        }
    }
}
