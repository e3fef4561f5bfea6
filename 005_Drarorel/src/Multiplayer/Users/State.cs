/*
 * Holds a user's presence state: an activity status, the names of the current level and mode, a
 * custom emotion message and a free-form custom value. Serialize writes the five fields under
 * fixed keys, and Deserialize reads them back in the same order.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using Drarorel;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Principal;
using Drarorel.Multiplayer;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    public class State : Serializable
    {
        /// <summary>
        /// The Description attributes state length limits for these fields, but no member of this
        /// class checks them, so callers must keep within them.
        /// </summary>
        [Description("Activity status of an user.")]
        private UserStatus status;
        [Description("Current level from [Game] object.")]
        private string level;
        [Description("Current mode from [Game].[GameLevel] object.")]
        private string mode;
        [Description("Emotion custom message. Max length is 128 characters.")]
        private string message;
        [Description("Custom JSON object. Max length is 256 characters.")]
        private Unknown custom;

        public State()
        {
        }
        /// <summary>
        /// Takes every value as given, including nulls; the parameterless constructor leaves the
        /// strings and custom null and status at its enum default.
        /// </summary>
        public State(UserStatus status, string level, string mode, string message, Unknown custom)
        {
            this.status = status;
            this.level = level;
            this.mode = mode;
            this.message = message;
            this.custom = custom;
        }

        public UserStatus Status
        {
            get { return status; }
            set { status = value; }
        }
        public string Level
        {
            get { return level; }
            set { level = value; }
        }
        public string Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        public Unknown Custom
        {
            get { return custom; }
            set { custom = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("status", status);
            builder.Write("level", level);
            builder.Write("mode", mode);
            builder.Write("message", message);
            builder.Write("custom", custom);
        }
        public override void Deserialize(Parser parser)
        {
            // The non-generic ReadEnum returns an object, and the cast unboxes it to UserStatus.
            status = (UserStatus)parser.ReadEnum(typeof(UserStatus), "status");
            level = parser.ReadString("level");
            mode = parser.ReadString("mode");
            message = parser.ReadString("message");
            custom = parser.ReadUnknown("custom");
        }
    }
}
