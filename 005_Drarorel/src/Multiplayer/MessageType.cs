using System;

namespace Drarorel.Multiplayer
{
    /// <summary>
    /// Message types.
    /// </summary>
    [Serializable]
    public enum MessageType : byte
    {
        Text = 0,
        Data = 1,
        System = 2,
        /// <summary>
        /// The description holds a data template keyed by messageID.
        /// </summary>
        [Description("data:{messageID:0}")]
        Remove = 3,
        Notification = 4,
        /// <summary>
        /// A request between two users (friend invites and the replies to them). The sender
        /// names it Command, the receiver checks for Request: both are this one value.
        /// </summary>
        Request = 5,
        Command = Request
    }

}
