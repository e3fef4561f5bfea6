using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Pool.Tests
{
    /// <summary>
    /// The game-server stand-in (stubs/GameServer) as the client sees it: started as its own process on a loopback
    /// port, spoken to in the client's framing (header line, CRLF, JSON arguments; replies {"error"|"result"}).
    /// </summary>
    public sealed class GameServerTests : IClassFixture<GameServerTests.Host>
    {
        private readonly int port;

        public GameServerTests(Host host) { port = host.Port; }

        /// <summary>One stand-in process for the class, built and started by dotnet run, ended with it.</summary>
        public sealed class Host : IDisposable
        {
            private readonly Process server;
            public readonly int Port;

            public Host() : this(Here()) { }

            private static string Here([CallerFilePath] string path = null) { return path; }

            private Host(string dir)
            {
                while (!File.Exists(Path.Combine(dir, "stubs", "GameServer", "GameServer.csproj"))) dir = Path.GetDirectoryName(dir);
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "run --project \"" + Path.Combine(dir, "stubs", "GameServer") + "\" -- 0")
                {
                    RedirectStandardOutput = true, UseShellExecute = false
                };
                server = Process.Start(start);
                string line;
                while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening on ")) { }
                Assert.NotNull(line);
                Port = new Uri(line.Substring(line.IndexOf("http"))).Port;
                // The stand-in logs each call; its output is drained so it never blocks on a full pipe.
                new System.Threading.Thread(() => server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                server.Kill(true);
                server.Dispose();
            }
        }

        private sealed class Client : IDisposable
        {
            private readonly TcpClient tcp;
            private readonly NetworkStream stream;
            private readonly int port;
            private int rq, lastEvent;
            public string Session;

            public Client(int port) { this.port = port; tcp = new TcpClient("127.0.0.1", port); stream = tcp.GetStream(); }

            public JsonObject Call(string method, string path = "/gw/", string extra = "", params object[] args)
            {
                string head = "RQ" + (++rq) + "|CE2|PV40000" + (method != null ? "|MN" + method : "") + (Session != null ? "|SI" + Session : "") + extra;
                byte[] body = Encoding.UTF8.GetBytes(head + "\r\n" + new JsonArray(args.Select(a => JsonNode.Parse(a is string s && !s.StartsWith("{") && !s.StartsWith("[") ? "\"" + s + "\"" : a.ToString())).ToArray()).ToJsonString());
                byte[] req = Encoding.ASCII.GetBytes("POST http://127.0.0.1:" + port + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length:" + body.Length + "\r\n\r\n");
                stream.Write(req.Concat(body).ToArray());
                string status = ReadLine(), line;
                Assert.Equal("HTTP/1.1 200 OK", status);
                int length = 0;
                while ((line = ReadLine()) != "") if (line.StartsWith("Content-Length:")) length = int.Parse(line.Substring(15));
                byte[] reply = new byte[length];
                for (int read = 0; read < length;) read += stream.Read(reply, read, length - read);
                string text = Encoding.UTF8.GetString(reply);
                Assert.StartsWith("RQ" + rq + "|", text);
                return JsonNode.Parse(text.Substring(text.IndexOf("\r\n") + 2)).AsObject();
            }

            /// <summary>Logs in as a new guest, the way the client starts: NextGuestID, then Channel.Connect.</summary>
            public JsonObject Login()
            {
                long guest = (long)Call("Application.NextGuestID", "/gw/", "", "{}")["result"]["value"];
                JsonObject result = Call("Channel.Connect", "/gw/", "", "{\"network\":1}", "{\"guestID\":" + guest + "}")["result"].AsObject();
                Session = (string)result["sessionID"];
                return result;
            }

            /// <summary>One comet poll for the events after the last seen.</summary>
            public List<JsonObject> Events()
            {
                List<JsonObject> events = Call(null, "/events/", "|LE" + lastEvent + "|CT2").AsObject()["events"].AsArray().Select(e => e.AsObject()).ToList();
                if (events.Count > 0) lastEvent = (int)events.Last()["eventID"];
                return events;
            }

            private string ReadLine()
            {
                StringBuilder sb = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) >= 0 && b != '\n') sb.Append((char)b);
                return sb.ToString().TrimEnd('\r');
            }

            public void Dispose() { tcp.Dispose(); }
        }

        [Fact]
        public void LoginHandsOutSessionAndCometServerOnThisMachine()
        {
            using (Client c = new Client(port))
            {
                JsonObject connect = c.Login();
                Assert.Equal("http://127.0.0.1:" + port + "/events/", (string)connect["server"]["http"]["events"]["url"]);
                Assert.Equal(500, (long)connect["user"]["profilePrivate"]["coins"]);
                // The client's own reader takes the game user whole: rank from the content's ranks, a new player's zero stats.
                Drarorel.Serialization.Json.JsonParser parser = new Drarorel.Serialization.Json.JsonParser();
                parser.Deserialize(40000, connect["user"].ToJsonString());
                Drarorel.Multiplayer.Users.GameUser user = parser.To<Drarorel.Multiplayer.Users.GameUser>();
                Assert.Equal(1, user.Rank);
                Assert.Equal(0, user.Stats.MatchesPlayed);
                Assert.Equal(new[] { "server", "sessionID", "user", "friendIDs", "nid" }, connect.Select(p => p.Key).ToArray());
                Assert.Equal(21, (int)new Client(port).Call("User.GetBase", "/gw/", "", 1)["error"]["type"]);
            }
        }

        [Fact]
        public void BuyingMovesCoinsAndRefusesWhatCantBePaid()
        {
            using (Client c = new Client(port))
            {
                c.Login();
                JsonNode bought = c.Call("Product.Buy", "/gw/", "", 1, "buy", "{}")["result"]["product"];
                Assert.Equal(1, (long)bought["productID"]);
                Assert.Equal(100, (long)bought["origin"]);
                Assert.Equal("Basic cue", (string)bought["profile"]["specificProfile"]["name"]);
                JsonObject change = c.Events().Single(e => (int)e["type"] == 70)["data"].AsObject();
                Assert.Equal(-200, (long)change["coinsChange"]);
                Assert.Equal(300, (long)change["user"]["profilePrivate"]["coins"]);
                Assert.Equal("not enough cash", (string)c.Call("Product.Buy", "/gw/", "", 2, "buy", "{}")["error"]["message"]);
                long owned = (long)c.Call("Product.GetProducts", "/gw/", "", "{}")["result"].AsArray().Single()["id"];
                Assert.Null(c.Call("Product.Sell", "/gw/", "", owned, "sell", "{}")["error"]);
                Assert.Equal(80, (long)c.Events().Single()["data"]["coinsChange"]);
                Assert.Empty(c.Call("Product.GetProducts", "/gw/", "", "{}")["result"].AsArray());
            }
        }

        [Fact]
        public void RealMoneyPurchaseAnswersUnpaid()
        {
            using (Client c = new Client(port))
            {
                c.Login();
                JsonNode data = c.Call("ProductStore.Perform", "/gw/", "", "google", "code", "{\"productID\":\"cash_10\"}")["result"]["data"];
                Assert.False((bool)data["consume"]);
                Assert.False((bool)data["delivered"]);
                Assert.True((bool)data["forceRollback"]);
                Assert.Empty(c.Events());
                Assert.NotNull(c.Call("ProductStore.Create", "/gw/", "", "google", "USD", "cash_10", "buy", "{}")["error"]);
            }
        }

        [Fact]
        public void TwoClientsOnOneStageMeetAndTheOneWhoStaysWins()
        {
            using (Client a = new Client(port))
            using (Client b = new Client(port))
            {
                a.Login();
                b.Login();
                a.Call("Lobby.Join", "/gw/", "", "stage1", "ta", 0, "{\"stageID\":1}");
                b.Call("Lobby.Join", "/gw/", "", "stage1", "tb", 0, "{\"stageID\":1}");
                JsonNode found = a.Events().Single(e => (int)e["type"] == 50)["data"];
                Assert.Equal("ta", (string)found["tokenID"]);
                string room = (string)found["roomID"];
                Assert.Equal(room, (string)b.Events().Single(e => (int)e["type"] == 50)["data"]["roomID"]);

                JsonArray messages = a.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0)["result"]["messages"].AsArray();
                Assert.Equal(new[] { 1, 1, 11 }, messages.Select(m => (int)m["type"]).ToArray());
                b.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0);
                a.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":20}", "[]");
                b.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":20}", "[]");
                Assert.Equal(new[] { 21, 25 }, a.Events().Where(e => (int)e["type"] == 60).Select(e => (int)e["data"]["type"]).ToArray());

                b.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":40}", "[]");
                List<JsonObject> events = a.Events();
                JsonNode won = events.Single(e => (int)e["type"] == 70)["data"];
                Assert.Equal(100, (long)won["coinsChange"]);
                Assert.Equal(1, (int)won["user"]["stats"]["matchesWon"]);
                JsonNode end = events.Single(e => (int)e["type"] == 60)["data"];
                Assert.Equal(13, (int)end["type"]);
                Assert.NotNull(a.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":52}", "[]")["error"]);
            }
        }

        [Fact]
        public void ForceBotGivesARoomWithTheBotAndTakesTheFee()
        {
            using (Client a = new Client(port))
            {
                a.Login();
                a.Call("Lobby.Join", "/gw/", "", "stage2", "t", 0, "{\"stageID\":2,\"forceBot\":true}");
                List<JsonObject> events = a.Events();
                Assert.Equal(-250, (long)events.Single(e => (int)e["type"] == 70)["data"]["coinsChange"]);
                string room = (string)events.Single(e => (int)e["type"] == 50)["data"]["roomID"];
                JsonNode match = a.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0)["result"]["messages"].AsArray().Single(m => (int)m["type"] == 11)["data"];
                Assert.Equal(2, match["players"].AsArray().Count);
                Assert.Null(a.Call("Lobby.Join", "/gw/", "", "stage2", "t2", 0, "{\"stageID\":2,\"forceBot\":true}")["error"]);
                Assert.Equal("not enough coins", (string)a.Call("Lobby.Join", "/gw/", "", "stage2", "t3", 0, "{\"stageID\":2}")["error"]["message"]);
            }
        }
    }
}
