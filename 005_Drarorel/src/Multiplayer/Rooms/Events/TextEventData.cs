/*
 * Room text event payload: the sending user's ID and the message text, written and read under
 * "userID" and "message".
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Events
{
    public class TextEventData : Serializable
    {
        private long userID;
        private string message;

        public TextEventData()
        {
        }

        /// <summary>
        /// The message text is stored as given; no length or null check happens here.
        /// </summary>
        public TextEventData(long userID, string message)
        {
            this.userID = userID;
            this.message = message;
        }

        public long UserID
        {
            get { return userID; }
        }

        public string Message
        {
            get { return message; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("userID", userID);
            builder.Write("message", message);
        }

        public override void Deserialize(Parser parser)
        {
            userID = parser.ReadInt64("userID");
            message = parser.ReadString("message", false);
        }
    }
}
