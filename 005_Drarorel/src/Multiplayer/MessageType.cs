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
        Notification = 4
    }

}
