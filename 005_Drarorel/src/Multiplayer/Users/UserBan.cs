/*
 * Represents a ban on a user: who was banned, which admin placed the ban and which admin lifted
 * it, and when it was created, lifted and due to expire, plus a reason, description, note and
 * property table. Read fills it from a database row, where users are known only by id. Deserialize
 * fills it from a stream, where they arrive as UserBase objects. The id getters bridge the two by
 * falling back to the nested object's UserID, and Serialize writes the objects, not the ids.
 */
using System;

using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    [Serializable]
    public class UserBan : Serializable, IDataReadable
    {
        /// <summary>
        /// Bit flags that can be combined; for example, Chat | Avatar is 1 + 8 = 9.
        /// </summary>
        [Flags]
        public enum RemoveFlags : byte
        {
            None        = 0,
            Chat        = 1,
            Comment     = 2,
            Competition = 4,
            Avatar      = 8
        }

        protected int               id;
        /// <summary>
        /// The raw ids are NonSerialized and only Read fills them, so after Deserialize the ids
        /// come from the nested user objects.
        /// </summary>
        [NonSerialized]
        protected long              userID;
        protected UserBase          user;
        [NonSerialized]
        protected long              adminUserID;
        protected UserBase          adminUser;
        [NonSerialized]
        protected long              removeAdminUserID;
        protected UserBase          removeAdminUser;
        
        protected DateTime          createTime;
        protected DateTime          expireTime;
        protected DateTime          removeTime;

        protected string            reason;
        protected string            description;
        protected string            note;

        protected CustomTable       props;

        public UserBan()
        {
        }

        public int ID
        {
            get { return id; }
        }
        public long UserID
        {
            // Uses the stored id when it is positive; otherwise, if a user object is present,
            // takes that object's UserID. With userID 0 and a user whose UserID is 42, this
            // returns 42; with no user object it returns the stored value, even 0 or a negative
            // one.
            get { return (user != null && userID <= 0) ? user.UserID : userID; }
        }
        public UserBase User
        {
            get { return user; }
        }
        public long AdminUserID
        {
            get { return (adminUser != null && adminUserID <= 0) ? adminUser.UserID : adminUserID; }
        }
        public UserBase AdminUser
        {
            get { return adminUser; }
        }
        public long RemoveAdminUserID
        {
            get { return (removeAdminUser != null && removeAdminUserID <= 0) ? removeAdminUser.UserID : removeAdminUserID; }
        }
        public UserBase RemoveAdminUser
        {
            get { return removeAdminUser; }
        }
        public DateTime CreateTime
        {
            get { return createTime; }
        }
        public DateTime Removed
        {
            get { return removeTime; }
        }
        public DateTime BlockedUntil
        {
            get { return expireTime; }
        }
        public string Reason
        {
            get { return reason; }
        }
        public string Description
        {
            get { return description; }
        }
        public string Note
        {
            get { return note; }
        }
        public CustomTable Properties
        {
            get { return props; }
        }

        /// <summary>
        /// Fills only the ids, not the UserBase objects, so after Read the User, AdminUser and
        /// RemoveAdminUser properties stay as they were, which is null on a new instance.
        /// </summary>
        public void Read(IDataReader reader)
        {
            id = reader.GetInt32("banID");
            userID = reader.GetInt64("userID");
            adminUserID = reader.GetInt64("adminUserID");
            removeAdminUserID = reader.GetInt64("removeAdminUserID");

            createTime = reader.GetDateTime("createTime");
            removeTime = reader.GetDateTime("removeTimne");
            expireTime = reader.GetDateTime("expireTime");
            reason = reader.GetString("reason");
            description = reader.GetString("description");
            note = reader.GetString("note");
            props = reader.GetTable("props");
        }
        public override void Serialize(Builder builder)
        {
            builder.Write("id", id);
            builder.Write("user", User);
            builder.Write("adminUser", AdminUser);
            builder.Write("removeAdminUser", RemoveAdminUser);
            builder.Write("createTime", createTime);
            builder.Write("removeTime", removeTime);
            // expireTime goes out under the key "blockedUntil", which matches the public property
            // name, and Deserialize reads it from that same key.
            builder.Write("blockedUntil", expireTime);
            builder.Write("reason", reason);
            builder.Write("description", description);
            builder.Write("note", note);
            builder.Write("props", props);
        }
        public override void Deserialize(Parser parser)
        {
            id = parser.ReadInt32("id");
            user = parser.Read<UserBase>("user");
            adminUser = parser.Read<UserBase>("adminUser");
            removeAdminUser = parser.Read<UserBase>("removeAdminUser");
            createTime = parser.ReadDateTime("createTime");
            removeTime = parser.ReadDateTime("removeTime");
            expireTime = parser.ReadDateTime("blockedUntil");
            reason = parser.ReadString("reason");
            description = parser.ReadString("description");
            note = parser.ReadString("note");
            props = parser.ReadTable("props");
        }
    }
}
