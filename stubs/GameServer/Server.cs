// Stands in for the game's server: the client's framing (header line RQ..|CE..|PV.. + CRLF + JSON body, GS1 = gzip),
// replies {"error":...,"result":...}, the ping (testOK), sessions and the comet long-poll for events (ids from 1 up).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public sealed partial class Server : IDisposable
    {
        public const int ErrorApplication = 0x32, ErrorSessionBad = 0x15, ErrorMaintenance = 0x28;
        private readonly object sync = new object();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, Func<Call, JsonNode>> methods = new Dictionary<string, Func<Call, JsonNode>>();
        private readonly JsonObject content;
        private bool disposed;
        /// <summary>Set by the operator: service calls are refused as Maintenance until it is cleared.</summary>
        private bool maintenance;

        public Server(string contentJson)
        {
            content = JsonNode.Parse(contentJson, null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
            RegisterServices();
            RegisterRooms();
            RegisterClub();
            RegisterAdmin();
        }

        public string BaseUrl { get; set; }

        public sealed class Session
        {
            public string ID;
            public Player Player;
            /// <summary>The protocol version the session's client speaks (PV at Channel.Connect).</summary>
            public int Version;
            public readonly List<JsonObject> Events = new List<JsonObject>();
            public int LastEventID;
        }

        public sealed class Call
        {
            public Session Session;
            public JsonArray Args;
            public Dictionary<string, string> Headers;
            public JsonNode Arg(int i) { return Args != null && i < Args.Count ? Args[i] : null; }
            public long Long(int i) { JsonNode n = Arg(i); return n == null ? 0 : n.GetValue<long>(); }
            public string Text(int i) { JsonNode n = Arg(i); return n == null ? null : n.GetValue<string>(); }
            public JsonObject Table(int i) { return Arg(i) as JsonObject ?? new JsonObject(); }
        }

        public sealed class ServiceException : Exception
        {
            public readonly int Type;
            public ServiceException(string message, int type = ErrorApplication) : base(message) { Type = type; }
        }

        /// <summary>Answers one HTTP request body; the ping, the comet and service calls all answer framed. The status is 200,
        /// but 401 for a ping naming a session the server doesn't know (the client's resume check reads it as a changed session).</summary>
        public byte[] Handle(string path, Dictionary<string, string> httpHeaders, byte[] body, out int status)
        {
            Dictionary<string, string> head;
            string payload = Unframe(body, out head);
            Session session;
            lock (sync) sessions.TryGetValue(Get(head, "SI") ?? "", out session);
            status = 200;
            if (httpHeaders.ContainsKey("testOK"))
            {
                if (session == null && !string.IsNullOrEmpty(Get(head, "SI"))) status = 401;
                return Frame(head, "{}");
            }
            if (path.Contains("/events"))
            {
                Console.WriteLine("events SI" + Get(head, "SI") + " LE" + Get(head, "LE"));
                return Frame(head, Comet(session, head));
            }
            string method = Get(head, "MN");
            JsonObject reply = new JsonObject();
            try
            {
                Func<Call, JsonNode> handler;
                if (method == null || !methods.TryGetValue(method, out handler)) throw new ServiceException("unknown method " + method);
                if (session == null && method != "Application.NextGuestID" && method != "Channel.Connect" && method != "Application.GetGame" && !method.StartsWith("Admin."))
                {
                    throw new ServiceException("session required", ErrorSessionBad);
                }
                if (maintenance && !method.StartsWith("Admin.")) throw new ServiceException("maintenance", ErrorMaintenance);
                JsonNode args = string.IsNullOrWhiteSpace(payload) ? null : JsonNode.Parse(payload);
                JsonNode result;
                lock (sync) result = handler(new Call { Session = session, Args = args as JsonArray, Headers = head });
                reply["result"] = result ?? new JsonObject();
            }
            catch (Exception ex)
            {
                // A call the stand-in can't answer (unknown method, arguments of the wrong shape) is an application error.
                reply["error"] = new JsonObject { ["type"] = ex is ServiceException se ? se.Type : ErrorApplication, ["message"] = ex.Message };
            }
            Console.WriteLine(method + (reply.ContainsKey("error") ? " -> error " + reply["error"]["message"] : ""));
            return Frame(head, Strip(reply).ToJsonString());
        }

        private static string Get(Dictionary<string, string> head, string key)
        {
            string value;
            return head.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Splits the header line (two-letter keys, '|'-separated) from the payload, gunzipping a GS1 payload.</summary>
        public static string Unframe(byte[] body, out Dictionary<string, string> head)
        {
            head = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int end = 0;
            while (end + 1 < body.Length && !(body[end] == '\r' && body[end + 1] == '\n')) end++;
            foreach (string item in Encoding.UTF8.GetString(body, 0, end).Split('|'))
            {
                if (item.Length >= 2) head[item.Substring(0, 2)] = item.Substring(2);
            }
            int start = Math.Min(end + 2, body.Length);
            MemoryStream rest = new MemoryStream(body, start, body.Length - start);
            if (Get(head, "GS") == "1")
            {
                MemoryStream plain = new MemoryStream();
                using (GZipStream gz = new GZipStream(rest, CompressionMode.Decompress)) gz.CopyTo(plain);
                rest = new MemoryStream(plain.ToArray());
            }
            return Encoding.UTF8.GetString(rest.ToArray());
        }

        /// <summary>The reply body: its own header line (same RQ and PV, JSON content), CRLF, then the JSON.</summary>
        public static byte[] Frame(Dictionary<string, string> head, string json)
        {
            return Encoding.UTF8.GetBytes("RQ" + (Get(head, "RQ") ?? "0") + "|CE2|PV" + (Get(head, "PV") ?? "40000") + "\r\n" + json);
        }

        /// <summary>Leaves out null members, as the client's own JSON writer does.</summary>
        public static JsonNode Strip(JsonNode node)
        {
            if (node is JsonObject o)
            {
                foreach (string key in o.Where(p => p.Value == null).Select(p => p.Key).ToList()) o.Remove(key);
                foreach (KeyValuePair<string, JsonNode> p in o) Strip(p.Value);
            }
            else if (node is JsonArray a)
            {
                foreach (JsonNode item in a) Strip(item);
            }
            return node;
        }

        public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        /// <summary>Queues an event for a session: {eventID, time, type, data}, ids from 1 upward.</summary>
        public void Push(Session session, short type, JsonNode data)
        {
            if (session == null) return;
            lock (sync)
            {
                session.Events.Add(new JsonObject { ["eventID"] = ++session.LastEventID, ["time"] = Now(), ["type"] = type, ["data"] = data });
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>The operator's side (no session): a change of the game's content keys, or of the application's settings,
        /// told to every session as GameModified (7, the changed keys under "modified") or ApplicationModified (6, no data);
        /// maintenance on or off.</summary>
        private void RegisterAdmin()
        {
            methods["Admin.SetContent"] = c =>
            {
                JsonObject changed = c.Table(0);
                foreach (KeyValuePair<string, JsonNode> x in changed) content[x.Key] = x.Value?.DeepClone();
                foreach (Session s in sessions.Values) Push(s, Drarorel.Multiplayer.Users.Events.EventType.GameModified, new JsonObject { ["modified"] = new JsonArray(changed.Select(x => (JsonNode)x.Key).ToArray()) });
                return null;
            };
            methods["Admin.ApplicationModified"] = c =>
            {
                foreach (Session s in sessions.Values) Push(s, Drarorel.Multiplayer.Users.Events.EventType.ApplicationModified, new JsonObject());
                return null;
            };
            methods["Admin.Maintenance"] = c => { maintenance = c.Arg(0).GetValue<bool>(); return null; };
        }

        /// <summary>The long-poll: holds until an event above LE is queued or the comet timeout (CT s) nearly ends.</summary>
        private string Comet(Session session, Dictionary<string, string> head)
        {
            if (session == null) return new JsonObject { ["error"] = new JsonObject { ["type"] = ErrorSessionBad, ["message"] = "session required" } }.ToJsonString();
            int last, wait;
            int.TryParse(Get(head, "LE"), out last);
            int.TryParse(Get(head, "CT"), out wait);
            DateTime until = DateTime.UtcNow.AddSeconds(Math.Max(1, wait - 1));
            JsonArray events = new JsonArray();
            lock (sync)
            {
                session.Events.RemoveAll(e => (int)e["eventID"] <= last);
                TimeSpan left;
                while (session.Events.Count == 0 && !disposed && (left = until - DateTime.UtcNow) > TimeSpan.Zero) Monitor.Wait(sync, left);
                foreach (JsonObject e in session.Events) events.Add(e.DeepClone());
            }
            JsonObject reply = new JsonObject();
            int version;
            if (int.TryParse(Get(head, "PV"), out version) && version >= 40400) reply["latency"] = 0;
            reply["events"] = events;
            return Strip(reply).ToJsonString();
        }

        public void Dispose()
        {
            lock (sync) { disposed = true; Monitor.PulseAll(sync); }
        }
    }
}
