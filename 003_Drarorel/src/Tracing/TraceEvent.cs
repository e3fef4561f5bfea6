/*
 * Holds one trace event: game id, creation time, send delay, receive time, server type, user,
 * action, version and values. Serialize and Deserialize use the same field names in the same
 * order.
 */
using System;
using System.ComponentModel;

using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Tracing {
    public class TraceEvent : Serializable {

        protected string gameID;
        protected DateTime createTime;
        protected int sendDelay;

        /// <summary>
        /// The attached description says clients do not send this field or user.
        /// </summary>
        [Description("From client side don't send this parameter.")]
        protected DateTime receiveTime;

        protected TraceServerTypes server;
        [Description("From client side don't send this parameter.")]
        protected CustomList user;

        protected string action;
        protected int version;

        protected CustomList values;

        public TraceEvent() {
        }
        /// <summary>
        /// Assigns all nine fields as given, with no validation and no token derivation, unlike
        /// TraceArgs.
        /// </summary>
        public TraceEvent(TraceServerTypes server, string gameID, DateTime createTime, int sendDelay, DateTime receiveTime
            , CustomList user, string action, int version, CustomList values
        ) {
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

        public string GameID {
            get { return this.gameID; }
            set { this.gameID = value; }
        }

        public DateTime CreateTime {
            get { return this.createTime; }
            set { this.createTime = value; }
        }

        /// <summary>
        /// Exposes sendDelay under the name SendTime; it is serialized as sendDelay.
        /// </summary>
        public int SendTime {
            get { return this.sendDelay; }
            set { this.sendDelay = value; }
        }

        public DateTime ReceiveTime {
            get { return this.receiveTime; }
            set { this.receiveTime = value; }
        }

        public TraceServerTypes Server {
            get { return this.server; }
            set { this.server = value; }
        }

        public CustomList User {
            get { return this.user; }
            set { this.user = value; }
        }

        public string Action {
            get { return this.action; }
            set { this.action = value; }
        }

        public int Version {
            get { return this.version; }
            set { this.version = value; }
        }

        public CustomList Values {
            get { return this.values; }
            set { this.values = value; }
        }

        public override void Serialize(Builder builder) {

            builder.Write("gameID", this.gameID);
            builder.Write("createTime", this.createTime);
            builder.Write("sendDelay", this.sendDelay);
            builder.Write("receiveTime", this.receiveTime);
            builder.Write("server", this.server);
            builder.Write("user", this.user);
            builder.Write("action", this.action);
            builder.Write("version", this.version);
            builder.Write("values", this.values);
        }
        /// <summary>
        /// server is read as a TraceServerTypes enum. On failure, the wrapped exception reports
        /// action and version as read so far. Because action is read near the end, an earlier
        /// failure reports the previous value, which is null on a new instance.
        /// </summary>
        public override void Deserialize(Parser parser) {
            try {

                this.gameID = parser.ReadString("gameID", false);
                this.createTime = parser.ReadDateTime("createTime");
                this.sendDelay = parser.ReadInt32("sendDelay");
                this.receiveTime = parser.ReadDateTime("receiveTime");
                this.server = (TraceServerTypes)parser.ReadEnum(typeof(TraceServerTypes), "server");
                this.user = parser.ReadCustomList("user");
                this.action = parser.ReadString("action", false);
                this.version = parser.ReadInt32("version");
                this.values = parser.ReadCustomList("values");

            }
            catch (Exception exc) {
                throw ExceptionUtil.Create(exc,
                    new Item("ACTION", this.action),
                    new Item("VERSION", version)
                );
            }
        }
    }
}
