/*
 * Carries one trace message: action, token, version, time, and user and value lists, plus a
 * section name held only in memory. The constructors derive the token. Serialize and Deserialize
 * use a field layout chosen by the builder or parser Version.
 */
using System;

using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Tracing {

    /// <summary>
    /// Trace Message Arguments
    /// </summary>
    public class TraceArgs : Serializable {

        /// <summary>
        /// Serialize does not write this field either, so the section does not survive a round
        /// trip.
        /// </summary>
        [NonSerialized]
        protected string section;
        protected string action;
        protected string token;
        protected int version;
        protected DateTime time;
        protected CustomList user;
        protected CustomList values;

        public TraceArgs() {
        }
        /// <summary>
        /// A given token is prefixed with the action, so action login and token abc give login-abc.
        /// Without a token, it is built from the action, the first Int64 in user (0 when user is
        /// null) and the current UTC ticks, as in login-42-ticks.
        /// </summary>
        public TraceArgs(string action, string token, int version, DateTime time, CustomList user, CustomList values) {
            this.action = action;
            this.token = (!string.IsNullOrEmpty(token))
                ? (action + '-' + token)
                : (action + '-' + ((user != null) ? user.GetInt64(0) : 0) + '-' + DateTime.UtcNow.Ticks);
            this.version = version;
            this.time = time;
            this.user = user;
            this.values = values;
        }
        /// <summary>
        /// Same token rules as the other constructor, with section also set.
        /// </summary>
        public TraceArgs(string section, string action, string token, int version, DateTime time, CustomList user, CustomList values) {
            this.section = section;
            this.action = action;
            this.token = (!string.IsNullOrEmpty(token))
                ? (action + '-' + token)
                : (action + '-' + ((user != null) ? user.GetInt64(0) : 0) + '-' + DateTime.UtcNow.Ticks);
            this.version = version;
            this.time = time;
            this.user = user;
            this.values = values;
        }

        public string Section {
            get { return this.section; }
            set { this.section = value; }
        }

        public string Action {
            get { return this.action; }
            set { this.action = value; }
        }

        public string Token {
            get { return this.token; }
            set { this.token = value; }
        }

        public int Version {
            get { return this.version; }
            set { this.version = value; }
        }

        public DateTime Time {
            get { return this.time; }
            set { this.time = value; }
        }

        public CustomList User {
            get { return this.user; }
            internal set { this.user = value; }
        }

        public CustomList Values {
            get { return this.values; }
            set { this.values = value; }
        }

        /// <summary>
        /// From version 35000 up, the token is written between action and version; older versions
        /// leave it out, so the reader must use the same version to stay aligned.
        /// </summary>
        public override void Serialize(Builder builder) {

            if (builder.Version >= 35000) {
                builder.Write("action", this.action);
                builder.Write("token", this.token);
                builder.Write("version", this.version);
                builder.Write("time", this.time);
                builder.Write("user", this.user);
                builder.Write("values", this.values);
            }
            else {
                builder.Write("action", this.action);
                builder.Write("version", this.version);
                builder.Write("time", this.time);
                builder.Write("user", this.user);
                builder.Write("values", this.values);
            }
        }
        /// <summary>
        /// Mirrors Serialize; in the older layout token is not read and keeps its current value.
        /// Any failure is rethrown wrapped with the action and version read so far.
        /// </summary>
        public override void Deserialize(Parser parser) {
            try {

                if (parser.Version >= 35000) {

                    this.action = parser.ReadString("action", true);
                    this.token = parser.ReadString("token", false);
                    this.version = parser.ReadInt32("version");
                    this.time = parser.ReadDateTime("time");
                    this.user = parser.ReadCustomList("user");
                    this.values = parser.ReadCustomList("values");
                }
                else {

                    this.action = parser.ReadString("action", true);
                    this.version = parser.ReadInt32("version");
                    this.time = parser.ReadDateTime("time");
                    this.user = parser.ReadCustomList("user");
                    this.values = parser.ReadCustomList("values");
                }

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
