/*
 * Holds one traced action: its name, a token, a version number, a time and two CustomList
 * payloads, one for the user and one for other values. Both full constructors build the token the
 * same way. Serialize and Deserialize handle the fields by name and include the token only when
 * the stream version is at least 35000. Section is marked NonSerialized, and neither method writes
 * or reads it.
 */
using System;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Tracing
{
    public class TraceArgs : Serializable
    {
        #region Constructor

        public TraceArgs() { }
        /// <summary>
        /// Without a token, the token is the action, the user list's first value read as Int64 (0
        /// without a user), and the current UTC ticks, joined by '-': action 'login' with user id
        /// 42 gives 'login-42-' followed by the ticks. With a token, the action is put in front of
        /// it, so 'abc' becomes 'login-abc'.
        /// </summary>
        public TraceArgs(string action, string token, int version, DateTime time, CustomList user, CustomList values)
        {
            this.action = action;
            this.token = string.IsNullOrEmpty(token) ? action + '-' + (user == null ? 0 : user.GetInt64(0)) + '-' + DateTime.UtcNow.Ticks : action + '-' + token;
            this.version = version;
            this.time = time;
            this.user = user;
            this.values = values;
        }
        /// <summary>
        /// Same as the constructor above, but also sets section.
        /// </summary>
        public TraceArgs(string section, string action, string token, int version, DateTime time, CustomList user, CustomList values)
        {
            this.section = section;
            this.action = action;
            this.token = string.IsNullOrEmpty(token) ? action + '-' + (user == null ? 0 : user.GetInt64(0)) + '-' + DateTime.UtcNow.Ticks : action + '-' + token;
            this.version = version;
            this.time = time;
            this.user = user;
            this.values = values;
        }

        #endregion

        #region Variables

        [NonSerialized]
        protected string section;

        protected string action;
        protected string token;
        protected int version;
        protected DateTime time;
        protected CustomList user;
        protected CustomList values;

        #endregion

        #region Properties

        public string Section
        {
            get { return section; }
            set { section = value; }
        }
        public string Action
        {
            get { return action; }
            set { action = value; }
        }
        public string Token
        {
            get { return token; }
            set { token = value; }
        }
        public int Version
        {
            get { return version; }
            set { version = value; }
        }
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }
        public CustomList User
        {
            get { return user; }
            // User can be replaced only from inside this assembly.
            internal set { user = value; }
        }
        public CustomList Values
        {
            get { return values; }
            set { values = value; }
        }

        #endregion

        #region Overridable members

        /// <summary>
        /// Older versions get the same fields except the token.
        /// </summary>
        public override void Serialize(Builder builder)
        {
            if (builder.Version >= 35000)
            {
                builder.Write("action", action);
                builder.Write("token", token);
                builder.Write("version", version);
                builder.Write("time", time);
                builder.Write("user", user);
                builder.Write("values", values);
            }
            else
            {
                builder.Write("action", action);
                builder.Write("version", version);
                builder.Write("time", time);
                builder.Write("user", user);
                builder.Write("values", values);
            }
        }
        /// <summary>
        /// action is read with a second argument of true, unlike the other fields. Any read failure
        /// is rethrown through ExceptionUtil.Create with the action and version read so far
        /// attached. Older streams leave token unchanged, which is null on a fresh instance.
        /// </summary>
        public override void Deserialize(Parser parser)
        {
            try
            {
                if (parser.Version >= 35000)
                {
                    action = parser.ReadString("action", true);
                    token = parser.ReadString("token");
                    version = parser.ReadInt32("version");
                    time = parser.ReadDateTime("time");
                    user = parser.ReadCustomList("user");
                    values = parser.ReadCustomList("values");
                }
                else
                {
                    action = parser.ReadString("action", true);
                    version = parser.ReadInt32("version");
                    time = parser.ReadDateTime("time");
                    user = parser.ReadCustomList("user");
                    values = parser.ReadCustomList("values");
                }
            }
            catch (Exception e) { throw ExceptionUtil.Create(e, new Item("ACTION", action), new Item("VERSION", version)); }
        }

        #endregion
    }
}
