/*
 * Carries one trace event: the game it belongs to, creation and receive times, a send delay, the
 * originating server type, user and value lists, and an action name with a version. Serialize
 * writes each field under a fixed name and Deserialize reads the same names back in the same
 * order. A read failure is rethrown with the action and version attached for context.
 */
using System;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Tracing
{
    public class TraceEvent : Serializable
    {
        protected String gameID;
        protected DateTime createTime;
        /// <summary>
        /// Exposed through the SendTime property, but written and read under the name "sendDelay".
        /// </summary>
        protected Int32 sendDelay;
        [Description("From client side don't send this parameter.")]
        protected DateTime receiveTime;
        protected TraceServerType server;
        [Description("From client side don't send this parameter.")]
        protected CustomList user;
        protected String action;
        protected Int32 version;
        protected CustomList values;

        public TraceEvent() { }

        public TraceEvent(TraceServerType server, String gameID, DateTime createTime, Int32 sendDelay, DateTime receiveTime, CustomList user, String action, Int32 version, CustomList values)
        {
            this.server = server;
            this.gameID = gameID;
            this.createTime = createTime;
            this.sendDelay = sendDelay;
            this.receiveTime = receiveTime;
            this.user = user;
            this.action = action;
            this.version = version;
            this.values = values;
        }

        public String GameID
        {
            get { return gameID; }
            set { gameID = value; }
        }

        public DateTime CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }

        /// <summary>
        /// Reads and writes sendDelay; no separate time field backs this property.
        /// </summary>
        public Int32 SendTime
        {
            get { return sendDelay; }
            set { sendDelay = value; }
        }

        public DateTime ReceiveTime
        {
            get { return receiveTime; }
            set { receiveTime = value; }
        }

        public TraceServerType Server
        {
            get { return server; }
            set { server = value; }
        }

        public CustomList User
        {
            get { return user; }
            set { user = value; }
        }

        public String Action
        {
            get { return action; }
            set { action = value; }
        }

        public Int32 Version
        {
            get { return version; }
            set { version = value; }
        }

        public CustomList Values
        {
            get { return values; }
            set { values = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("gameID", gameID);
            builder.Write("createTime", createTime);
            builder.Write("sendDelay", sendDelay);
            builder.Write("receiveTime", receiveTime);
            // The cast selects the builder's Write overload that takes an Enum.
            builder.Write("server", (Enum)server);
            builder.Write("user", user);
            builder.Write("action", action);
            builder.Write("version", version);
            builder.Write("values", values);
        }

        public override void Deserialize(Parser parser)
        {
            try
            {
                gameID = parser.ReadString("gameID", false);
                createTime = parser.ReadDateTime("createTime");
                sendDelay = parser.ReadInt32("sendDelay");
                receiveTime = parser.ReadDateTime("receiveTime");
                // ReadEnum is given the enum type, and its result is cast back to TraceServerType.
                server = (TraceServerType)parser.ReadEnum(typeof(TraceServerType), "server");
                user = parser.ReadCustomList("user", null);
                action = parser.ReadString("action", false);
                version = parser.ReadInt32("version");
                values = parser.ReadCustomList("values", null);
            }
            catch (Exception e)
            {
                // Fields are assigned in order, so action and version hold only what was read
                // before the failure. If "createTime" fails on a fresh instance, the wrapped error
                // carries ACTION null and VERSION 0.
                throw ExceptionUtil.Create(e, new Item[] { new Item("ACTION", action), new Item("VERSION", version) });
            }
        }
    }
}
