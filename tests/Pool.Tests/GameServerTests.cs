/*
 * Runs the built GameServer.dll as a separate process on a loopback port and drives it over raw
 * TCP the same way the client does, covering coin purchases and sales, refused real-money
 * purchases, and full matches against a bot and between two clients. The Host fixture starts the
 * process once for the whole class and reads its port from the process output. Each test opens its
 * own Client, which numbers its requests, keeps the session ID from Login and remembers the last
 * event it has seen. Because every Events poll consumes the events it returns, a test's assertions
 * about the next poll depend on the earlier polls having already taken the older events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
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

        /// <summary>One stand-in process for the class: the built GameServer.dll in the test output, on a free port.</summary>
        public sealed class Host : IDisposable
        {
            private readonly Process server;
            public readonly int Port;

            public Host()
            {
                // The "0" argument is passed to the server; the port actually used is read back
                // from the process output below.
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "GameServer.dll 0")
                {
                    WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true, UseShellExecute = false
                };
                server = Process.Start(start);
                string line;
                // Skips log lines until the one announcing the listener; if the output ends first,
                // line is null and the assertion fails.
                while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening on ")) { }
                Assert.NotNull(line);
                // Parses the URL that starts at "http" in that line and keeps its port.
                Port = new Uri(line.Substring(line.IndexOf("http"))).Port;
                // The stand-in logs each call; its output is drained so it never blocks on a full pipe.
                new System.Threading.Thread(() => server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                // Kill(true) also ends any child processes, so nothing is left listening after the
                // tests.
                server.Kill(true);
                server.Dispose();
            }
        }

        internal sealed class Client : IDisposable
        {
            private readonly TcpClient tcp;
            private readonly NetworkStream stream;
            private readonly int port;
            /// <summary>
            /// rq numbers this client's requests; lastEvent is the highest eventID this client has
            /// received so far.
            /// </summary>
            private int rq, lastEvent;
            public string Session;

            public Client(int port) { this.port = port; tcp = new TcpClient("127.0.0.1", port); stream = tcp.GetStream(); }

            public JsonObject Call(string method, string path = "/gw/", string extra = "", params object[] args)
            {
                // Builds the header line from the request number, the fixed CE2 and PV40000
                // fields, the method, the session once Login has set it, and any extra fields such
                // as |RI or |LE.
                string head = "RQ" + (++rq) + "|CE2|PV40000" + (method != null ? "|MN" + method : "") + (Session != null ? "|SI" + Session : "") + extra;
                // Strings that do not start with "{" or "[" are quoted as JSON strings, while JSON
                // text and numbers are parsed as they are, so ("stage1", "t", 0,
                // "{\"stageID\":1}") becomes ["stage1","t",0,{"stageID":1}].
                byte[] body = Encoding.UTF8.GetBytes(head + "\r\n" + new JsonArray(args.Select(a => JsonNode.Parse(a is string s && !s.StartsWith("{") && !s.StartsWith("[") ? "\"" + s + "\"" : a.ToString())).ToArray()).ToJsonString());
                byte[] req = Encoding.ASCII.GetBytes("POST http://127.0.0.1:" + port + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length:" + body.Length + "\r\n\r\n");
                stream.Write(req.Concat(body).ToArray());
                string status = ReadLine(), line;
                Assert.Equal("HTTP/1.1 200 OK", status);
                // Reads header lines up to the blank line; "Content-Length:" is 15 characters, and
                // int.Parse accepts a space that follows the colon.
                int length = 0;
                while ((line = ReadLine()) != "") if (line.StartsWith("Content-Length:")) length = int.Parse(line.Substring(15));
                byte[] reply = new byte[length];
                // Read can return fewer bytes than asked for, so it loops until the whole body has
                // arrived.
                for (int read = 0; read < length;) read += stream.Read(reply, read, length - read);
                string text = Encoding.UTF8.GetString(reply);
                // The reply must echo this request's number, and the JSON starts after the first
                // CRLF.
                Assert.StartsWith("RQ" + rq + "|", text);
                return JsonNode.Parse(text.Substring(text.IndexOf("\r\n") + 2)).AsObject();
            }

            /// <summary>Logs in as a new guest, the way the client starts: NextGuestID, then Channel.Connect.</summary>
            public JsonObject Login()
            {
                // NextGuestID returns the new guest's number; Connect then gives the user and the
                // sessionID that later calls send as |SI.
                long guest = (long)Call("Application.NextGuestID", "/gw/", "", "{}")["result"]["value"];
                JsonObject result = Call("Channel.Connect", "/gw/", "", "{\"network\":1}", "{\"guestID\":" + guest + "}")["result"].AsObject();
                Session = (string)result["sessionID"];
                return result;
            }

            /// <summary>Joins a stage's lobby and polls until the server has found it a room (event 50); returns the room's id.</summary>
            public string JoinRoom(string lobby, object stageID, string token)
            {
                Call("Lobby.Join", "/gw/", "", lobby, token, 0, "{\"stageID\":" + stageID + "}");
                string room = null;
                // Polls up to 30 times and takes the roomID from the first event of type 50.
                for (int i = 0; room == null && i < 30; i++) room = (string)Events().FirstOrDefault(e => (int)e["type"] == 50)?["data"]["roomID"];
                Assert.NotNull(room);
                return room;
            }

            /// <summary>One comet poll for the events after the last seen.</summary>
            public List<JsonObject> Events()
            {
                // A poll has no method name and goes to /events/; |LE asks only for events after
                // lastEvent, and lastEvent then moves to the last ID received.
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
        public void BuyingWithCoinsMovesThemAndWhatCantBePaidIsRefused()
        {
            using (Client c = new Client(port))
            {
                c.Login();
                JsonNode bought = c.Call("Product.Buy", "/gw/", "", 1, "buy", "{}")["result"]["product"];
                // Product 1 costs 200 coins, and the change event shows 300 left, so a new guest
                // starts with 500.
                Assert.Equal(1, (long)bought["productID"]);
                Assert.Equal(100, (long)bought["origin"]);
                Assert.Equal("Basic cue", (string)bought["profile"]["specificProfile"]["name"]);
                JsonObject change = c.Events().Single(e => (int)e["type"] == 70)["data"].AsObject();
                Assert.Equal(-200, (long)change["coinsChange"]);
                Assert.Equal(300, (long)change["user"]["profilePrivate"]["coins"]);
                Assert.Null(c.Call("Product.Buy", "/gw/", "", 1, "buy", "{}")["error"]);
                // The second purchase brings the coins to 100, so the third is refused; product 2
                // is refused for lack of cash.
                Assert.Equal("not enough coins", (string)c.Call("Product.Buy", "/gw/", "", 1, "buy", "{}")["error"]["message"]);
                Assert.Equal("not enough cash", (string)c.Call("Product.Buy", "/gw/", "", 2, "buy", "{}")["error"]["message"]);
                // Only the successful second purchase produced an event since the last poll, and
                // it reports 300 - 200 = 100 coins.
                Assert.Equal(100, (long)c.Events().Single()["data"]["user"]["profilePrivate"]["coins"]);
                long owned = (long)c.Call("Product.GetProducts", "/gw/", "", "{}")["result"].AsArray().First()["id"];
                Assert.Null(c.Call("Product.Sell", "/gw/", "", owned, "sell", "{}")["error"]);
                // The sale credits 80 coins, and the product list then holds two entries.
                Assert.Equal(80, (long)c.Events().Single()["data"]["coinsChange"]);
                Assert.Equal(2, c.Call("Product.GetProducts", "/gw/", "", "{}")["result"].AsArray().Count);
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
                Assert.True((bool)c.Call("ProductStore.Create", "/gw/", "", "google", "USD", "cash_10", "buy", "{}")["result"]["data"]["forceRollback"]);
                // The refused purchase gives forceRollback on both calls and produces no type-70
                // coin event.
                Assert.DoesNotContain(c.Events(), e => (int)e["type"] == 70);
            }
        }

        /// <summary>Shot events as the client's writer puts them: {e, t, b, p} (a pocketing's type 0 is left out).</summary>
        private static string Hit(int ball, int other) { return "{\"e\":1,\"t\":1,\"b\":" + ball + ",\"p\":" + other + "}"; }

        /// <summary>
        /// The pocketing event as the client writes it: type 2 with the ball and the pocket number,
        /// and no "e" field.
        /// </summary>
        private static string Pot(int ball, int pocket) { return "{\"t\":2,\"b\":" + ball + ",\"p\":" + pocket + "}"; }

        /// <summary>Logs in, joins the bot stage, connects to the room and confirms the match start, as the client does;
        /// gives the room, the human's and the bot's ids and who breaks.</summary>
        private static string StartBotMatch(Client c, out long human, out long bot, out long onTurn)
        {
            long me = human = (long)c.Login()["user"]["userID"];
            // The single type-50 event in the next poll holds the room ID; Room.Connect returns
            // the room's messages, and the type-11 message lists both players, so the bot is the
            // player that is not this user.
            c.Call("Lobby.Join", "/gw/", "", "stage3", "t", 0, "{\"stageID\":3}");
            string room = (string)c.Events().Single(e => (int)e["type"] == 50)["data"]["roomID"];
            JsonNode start = c.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0)["result"]["messages"].AsArray().Single(m => (int)m["type"] == 11)["data"];
            bot = start["players"].AsArray().Select(p => (long)p["userID"]).Single(id => id != me);
            c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":20}", "[]");
            // After the type-20 message is sent, the latest type-25 room message names in "u" the
            // player who takes the first shot.
            onTurn = (long)c.Events().Last(e => (int)e["type"] == 60 && (int)e["data"]["type"] == 25)["data"]["data"]["u"];
            return room;
        }

        /// <summary>Sends a Shot (for the bot too: the client sends its bot's shots under the bot's id) and gives the events
        /// that came back: the shot result, then the next turn start or the match end and its rewards.</summary>
        private static List<JsonObject> Shoot(Client c, string room, long from, params string[] events)
        {
            // The shot is sent as a type-31 room message under the shooter's id, with the events
            // in eventData; a refused shot fails the assertion here.
            JsonObject sent = c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":31,\"from\":" + from + ",\"data\":{\"eventData\":[" + string.Join(",", events) + "]}}", "[]");
            Assert.Null(sent["error"]);
            return c.Events();
        }

        /// <summary>The room messages (event 60) among the events.</summary>
        private static List<JsonObject> Messages(List<JsonObject> events)
        {
            return events.Where(e => (int)e["type"] == 60).Select(e => e["data"].AsObject()).ToList();
        }

        [Fact]
        public void APotKeepsTheTurnAndAFoulPassesItWithTheBallInHand()
        {
            using (Client c = new Client(port))
            {
                long human, bot, shooter;
                string room = StartBotMatch(c, out human, out bot, out shooter);
                // The bot's user id falls in the 901 to 999 range.
                Assert.InRange(bot, 901, 999);
                long other = shooter == human ? bot : human;

                // Potting ball 1 gives a type-32 result and then a type-25 turn start: state 1,
                // the same shooter again, ball type 2 for that shooter, and a score of 10.
                List<JsonObject> pot = Messages(Shoot(c, room, shooter, Hit(0, 1), Pot(1, 0)));
                JsonNode result = pot[0]["data"];
                Assert.Equal(new[] { 32, 25 }, pot.Select(m => (int)m["type"]).ToArray());
                Assert.Equal(1, (int)result["state"]);
                Assert.Equal(shooter, (long)result["nextPlayerID"]);
                Assert.Equal(2, (int)result["nextPlayerBallType"]);
                Assert.Equal(1, (int)result["pocketedBalls"].AsArray().Single()["ID"]);
                Assert.Equal(10, (long)result["scoreDelta"]);
                Assert.Equal(shooter, (long)pot[1]["data"]["u"]);

                // Pocketing ball 0 gives state 3 with status 34, and the turn passes to the other
                // player.
                List<JsonObject> foul = Messages(Shoot(c, room, shooter, Hit(0, 2), Pot(0, 3)));
                result = foul[0]["data"];
                Assert.Equal(3, (int)result["state"]);
                Assert.Equal(34, (int)result["status"]);
                Assert.Equal(other, (long)result["nextPlayerID"]);
                Assert.Equal(other, (long)foul[1]["data"]["u"]);
                // The player who just lost the turn can no longer send a shot, so the server
                // answers with an error.
                Assert.NotNull(c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":31,\"from\":" + shooter + ",\"data\":{}}", "[]")["error"]);
            }
        }

        [Fact]
        public void PottingTheBlackEarlyLosesAndTheWinnerGetsThePrizeAndEveryoneXp()
        {
            using (Client c = new Client(port))
            {
                long human, bot, onTurn;
                string room = StartBotMatch(c, out human, out bot, out onTurn);
                // If the human breaks, pocketing ball 0 passes the turn to the bot, as the test
                // above shows, so the bot is the one that shoots next.
                if (onTurn == human) Shoot(c, room, human, Hit(0, 1), Pot(0, 0));

                // The bot pockets ball 8 after hitting ball 9; the result has state 5 with status
                // 35 and is followed directly by a type-13 message in place of a turn start.
                List<JsonObject> events = Shoot(c, room, bot, Hit(0, 9), Pot(8, 2)), messages = Messages(events);
                Assert.Equal(new[] { 32, 13 }, messages.Select(m => (int)m["type"]).ToArray());
                Assert.Equal(5, (int)messages[0]["data"]["state"]);
                Assert.Equal(35, (int)messages[0]["data"]["status"]);
                JsonArray players = messages[1]["data"]["players"].AsArray();
                // The type-13 message gives the human status 1 and the bot status 2.
                Assert.Equal(1, (int)players.Single(p => (long)p["userID"] == human)["status"]);
                Assert.Equal(2, (int)players.Single(p => (long)p["userID"] == bot)["status"]);

                // The human is credited 60 coins under action 106, which leaves 540, so the human
                // held 480 before the prize; a type-101 event reports 5 xp.
                JsonNode prize = events.Single(e => (int)e["type"] == 70 && (int)e["data"]["actionID"] == 106)["data"];
                Assert.Equal(60, (long)prize["coinsChange"]);
                Assert.Equal(540, (long)prize["user"]["profilePrivate"]["coins"]);
                Assert.Equal(5, (long)events.Single(e => (int)e["type"] == 101)["data"]["xpd"]);
                // After the match has ended, the server refuses any further shot.
                Assert.NotNull(c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":31,\"from\":" + bot + ",\"data\":{}}", "[]")["error"]);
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
                // Each client's type-50 event carries that client's own token, and both events
                // name the same room.
                JsonNode found = a.Events().Single(e => (int)e["type"] == 50)["data"];
                Assert.Equal("ta", (string)found["tokenID"]);
                string room = (string)found["roomID"];
                Assert.Equal(room, (string)b.Events().Single(e => (int)e["type"] == 50)["data"]["roomID"]);

                JsonArray messages = a.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0)["result"]["messages"].AsArray();
                // Connecting returns two type-1 messages followed by the type-11 message.
                Assert.Equal(new[] { 1, 1, 11 }, messages.Select(m => (int)m["type"]).ToArray());
                b.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0);
                a.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":20}", "[]");
                b.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":20}", "[]");
                // Once both players have sent type 20, a receives a type-21 and then a type-25
                // room message; b's poll only consumes its own copies of these messages.
                Assert.Equal(new[] { 21, 25 }, a.Events().Where(e => (int)e["type"] == 60).Select(e => (int)e["data"]["type"]).ToArray());
                b.Events();
                // A type-52 message from a reaches b as the single new event, with its data passed
                // through unchanged.
                a.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":52,\"data\":{\"mid\":2}}", "[]");
                Assert.Equal(2, (int)b.Events().Single()["data"]["data"]["mid"]);

                // After b sends a type-40 message, a is credited 100 coins under action 106 with
                // one match won, and receives a single room message of type 13.
                b.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":40}", "[]");
                List<JsonObject> events = a.Events();
                JsonNode won = events.Single(e => (int)e["type"] == 70 && (int)e["data"]["actionID"] == 106)["data"];
                Assert.Equal(100, (long)won["coinsChange"]);
                Assert.Equal(1, (int)won["user"]["stats"]["matchesWon"]);
                JsonNode end = events.Single(e => (int)e["type"] == 60)["data"];
                Assert.Equal(13, (int)end["type"]);
                // Once the match is over, a's room messages are refused.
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
                // forceBot takes a 250-coin fee right away and gives a room whose type-11 message
                // lists two players.
                Assert.Equal(-250, (long)events.Single(e => (int)e["type"] == 70)["data"]["coinsChange"]);
                string room = (string)events.Single(e => (int)e["type"] == 50)["data"]["roomID"];
                JsonNode match = a.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0)["result"]["messages"].AsArray().Single(m => (int)m["type"] == 11)["data"];
                Assert.Equal(2, match["players"].AsArray().Count);
                // A guest starts with 500 coins (see the buying test), so the second forced join
                // brings the coins to 500 - 250 - 250 = 0, and the join without forceBot is then
                // refused.
                Assert.Null(a.Call("Lobby.Join", "/gw/", "", "stage2", "t2", 0, "{\"stageID\":2,\"forceBot\":true}")["error"]);
                Assert.Equal("not enough coins", (string)a.Call("Lobby.Join", "/gw/", "", "stage2", "t3", 0, "{\"stageID\":2}")["error"]["message"]);
            }
        }
    }
}
