/*
 * Holds a user's online status, current activity id and emotion text, with setters limited to the
 * assembly. Only status and emotion are serialized. activityID is neither written nor read, so
 * Deserialize leaves it as it was, null on a fresh instance.
 */
using System;
using System.ComponentModel;

using Drarorel.Multiplayer;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Users
{
    [Serializable]
    public class UserState : Serializable
    {
        /// <summary>
        /// A single Offline instance with a null emotion, shared by all callers, so changing it
        /// through the internal setters affects everyone who holds it.
        /// </summary>
        public static readonly UserState Offline = new UserState(UserStatus.Offline, null);

        [Description("User status. Default value is 'Offline'.")]
        private UserStatus status;
        private string activityID;
        [Description("User emotion. Range:{null, 64}.")]
        private string emotion;

        public UserState()
            : this(UserStatus.Offline, null)
        { 
        }
        public UserState(UserStatus status, string emoticon)
        {
            this.status = status;
            this.emotion = emoticon;
        }

        public UserStatus Status
        {
            get { return status; }
            internal set { status = value; }
        }
        public string ActivityID
        {
            get { return activityID; }
            internal set { activityID = value; }
        }
        public string Emotion
        {
            get { return emotion; }
            internal set { emotion = value; }
        }

        public void Copy(UserState state)
        {
            status = state.status;
            // Status and emotion are copied as they are, while activityID goes through
            // StringUtil.Intern first.
            activityID = StringUtil.Intern(state.activityID);
            emotion = state.emotion;
        }
        public override void Serialize(Builder builder)
        {
            builder.Write("status", status);
            builder.Write("emotion", emotion);
        }
        public override void Deserialize(Parser parser)
        {
            status = (UserStatus)parser.ReadEnum(typeof(UserStatus), "status");
            emotion = parser.ReadString("emotion");
        }
    }
}
