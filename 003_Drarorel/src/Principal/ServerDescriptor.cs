/*
 * Describes how to reach a server over TCP and over HTTP, each as a ServerEntity with a URL, a
 * ping interval and optional event endpoint settings held in a nested EventServer. The list
 * constructor sorts entities into the two slots by URL prefix. All three types serialize by named
 * fields and nest: the descriptor writes its tcp and http entities, and each entity writes its
 * events object. EventServer lets a builder parameter named cometID replace the stored comet ID
 * when it is written.
 */
using System;
using System.Collections.Generic;
using Drarorel.Serialization;
using Drarorel.Utilities;

// ReSharper disable once CheckNamespace
namespace Drarorel.Principal
{
    public class ServerDescriptor : Serializable
    {
        [Description("TCP server descriptor.")]
        private ServerEntity tcp;

        [Description("HTTP server descriptor")]
        private ServerEntity http;

        public ServerDescriptor() { }

        public ServerDescriptor(IEnumerable<ServerEntity> server)
        {
            // A null list leaves both slots null.
            if (server == null) return;
            foreach (ServerEntity item in server)
            {
                // The http test runs first, so an https URL also lands here; a later entry with
                // the same prefix replaces an earlier one, and URLs matching neither prefix are
                // ignored.
                if (StringUtil.StartsWith(item.Url, "http")) this.http = item;
                else if (StringUtil.StartsWith(item.Url, "tcp")) this.tcp = item;
            }
        }

        public ServerEntity Tcp
        {
            get { return this.tcp; }
            set { this.tcp = value; }
        }

        public ServerEntity Http
        {
            get { return this.http; }
            set { this.http = value; }
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("tcp", this.tcp);
            builder.Write("http", this.http);
        }

        public override void Deserialize(Parser parser)
        {
            this.tcp = parser.Read<ServerEntity>("tcp");
            this.http = parser.Read<ServerEntity>("http");
        }
    }

    [Serializable]
    public class ServerEntity : Serializable
    {
        protected string url;
        protected TimeSpan ping;
        protected EventServer events;

        public ServerEntity() { }

        public ServerEntity(string url, string eventUrl, TimeSpan eventTimeout, string eventCometID = null)
        {
            this.url = url;
            // A zero timeout means no event endpoint, so events stays null; ping is set to zero.
            this.events = eventTimeout != TimeSpan.Zero ? new EventServer(eventUrl, eventTimeout, eventCometID) : null;
            this.ping = TimeSpan.Zero;
        }

        /// <summary>
        /// This form leaves events null.
        /// </summary>
        public ServerEntity(string url, TimeSpan ping)
        {
            this.url = url;
            this.ping = ping;
        }

        public string Url { get { return this.url; } }

        public TimeSpan Ping { get { return this.ping; } }

        public EventServer Events { get { return this.events; } }

        public override void Serialize(Builder builder)
        {
            builder.Write("url", this.url);
            builder.Write("ping", this.ping);
            builder.Write("events", this.events);
        }

        public override void Deserialize(Parser parser)
        {
            this.url = parser.ReadString("url");
            this.ping = parser.ReadTimeSpan("ping");
            this.events = parser.Read<EventServer>("events");
        }

        [Serializable]
        public class EventServer : Serializable
        {
            private string url;
            private TimeSpan timeout;
            private string cometID;

            public EventServer() { }

            public EventServer(string url, TimeSpan timeout, string cometID)
            {
                this.url = url;
                this.timeout = timeout;
                this.cometID = cometID;
            }

            public string Url { get { return this.url; } }

            public TimeSpan Timeout { get { return this.timeout; } }

            public string CometID { get { return this.cometID; } }

            public override void Serialize(Builder builder)
            {
                builder.Write("url", this.url);
                builder.Write("timeout", this.timeout);
                // A non-null cometID parameter on the builder wins over the stored value, so
                // reading this data back can yield a different comet ID.
                builder.Write("cometID", builder.Param_GetValue<string>("cometID") ?? this.cometID);
            }

            public override void Deserialize(Parser parser)
            {
                this.url = parser.ReadString("url");
                this.timeout = parser.ReadTimeSpan("timeout");
                this.cometID = parser.ReadString("cometID");
            }
        }
    }
}
