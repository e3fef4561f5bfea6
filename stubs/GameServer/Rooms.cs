// Stands in for the game's server: the lobby (Lobby.Join/Leave, event 50 when a room is found) and the rooms
// (Room.Connect/Send/Disconnect, room messages as event 60). Two clients waiting for the same stage meet; else a
// bot (played by the client, per its code) is the opponent. Winner gets the stage's prize in coins, both get XP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public sealed partial class Server
    {
        public const short UserConnect = 1, RoomDisconnect = 2, MatchStart = 11, MatchEnd = 13, MatchStartConfirm = 20, HandshakeDone = 21,
            TurnStart = 25, GiveUp = 40;
        public const long BotID = 1;

        public sealed class Room
        {
            public string ID, Key;
            public long StageID, OnTurn;
            public readonly List<Player> Players = new List<Player>();
            public readonly List<JsonObject> Messages = new List<JsonObject>();
            public readonly HashSet<long> Confirmed = new HashSet<long>();
            public bool Bot, Ended;
            public int TurnID;
        }

        private sealed class Waiting { public Player Player; public string Token; public long StageID; public Timer BotTimer; }

        private readonly Dictionary<string, Waiting> lobby = new Dictionary<string, Waiting>();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        private int nextRoom;

        private JsonObject Stage(long stageID)
        {
            JsonNode stage = content["game"]["profile"]["value"]["stages"].AsArray().FirstOrDefault(s => (long)s["id"] == stageID);
            if (stage == null) throw new ServiceException("no stage " + stageID);
            return stage.AsObject();
        }

        /// <summary>What the client's stage doesn't carry: the winner's prize, the XP and the turn's waiting time.</summary>
        private JsonObject Play(long stageID) { return content["stagePlay"][stageID.ToString()].AsObject(); }

        private void Fee(Player p, long stageID, int sign) { Move(p, Stage(stageID)["entryFee"].AsObject(), sign, 6); }

        /// <summary>Lobby.Join(key, token, flags, props{stageID, forceBot}): meets a waiting player of the same key, else waits for one.</summary>
        public JsonObject Join(Player p, string key, string token, JsonObject props)
        {
            long stageID = props["stageID"] == null ? 0 : (long)props["stageID"];
            Fee(p, stageID, -1);
            Waiting other;
            if (lobby.TryGetValue(key, out other) && other.Player != p && props["forceBot"] == null)
            {
                lobby.Remove(key);
                Found(new[] { other, new Waiting { Player = p, Token = token, StageID = stageID } }, key, false);
            }
            else if ((bool?)props["forceBot"] == true)
            {
                Found(new[] { new Waiting { Player = p, Token = token, StageID = stageID } }, key, true);
            }
            else
            {
                Waiting me = new Waiting { Player = p, Token = token, StageID = stageID };
                lobby[key] = me;
                me.BotTimer = new Timer(_ => { lock (sync) { Waiting w; if (lobby.TryGetValue(key, out w) && w == me) { lobby.Remove(key); Found(new[] { me }, key, true); } } },
                    null, (int)content["lobby"]["botAfterMs"], Timeout.Infinite);
            }
            return new JsonObject { ["timeout"] = (long)content["lobby"]["timeoutMs"], ["group"] = key };
        }

        /// <summary>Opens the room and tells each player by event 50 {tokenID, key, status Joined/FoundServer, roomServer, roomID}.</summary>
        private void Found(Waiting[] who, string key, bool bot)
        {
            Room room = new Room { ID = "r" + (++nextRoom), Key = key, StageID = who[0].StageID, Bot = bot };
            room.Players.AddRange(who.Select(w => w.Player));
            rooms[room.ID] = room;
            foreach (Waiting w in who)
            {
                Push(w.Player.Session, 50, new JsonObject { ["tokenID"] = w.Token, ["key"] = key, ["status"] = 1,
                    ["roomServer"] = new JsonObject { ["http"] = new JsonObject { ["url"] = BaseUrl + "gw/" } }, ["roomID"] = room.ID });
            }
        }

        private IEnumerable<long> UserIDs(Room room) { return room.Players.Select(p => p.ID).Concat(room.Bot ? new[] { BotID } : new long[0]); }

        /// <summary>A room message {roomID, id, createTime, type, flags, from, to, data}, kept and pushed (event 60) to the players.</summary>
        private JsonObject Say(Room room, short type, long from, JsonNode data, bool push = true)
        {
            JsonObject m = new JsonObject { ["roomID"] = room.ID, ["id"] = room.Messages.Count + 1, ["createTime"] = Now(), ["type"] = type, ["from"] = from, ["data"] = data };
            room.Messages.Add(m);
            foreach (Player p in room.Players.Where(p => push && p.ID != from))
            {
                Push(p.Session, 60, m.DeepClone());
            }
            return m;
        }

        private JsonObject MatchJson(Room room)
        {
            JsonArray players = new JsonArray(UserIDs(room).Select(id => (JsonNode)new JsonObject { ["userID"] = id, ["stageID"] = room.StageID }).ToArray());
            int onTurn = UserIDs(room).ToList().IndexOf(room.OnTurn);
            return new JsonObject { ["matchID"] = room.ID, ["players"] = players, ["startingPlayerID"] = room.OnTurn, ["onTurn"] = onTurn, ["onWait"] = 1 - onTurn, ["balls"] = content["rack"].DeepClone() };
        }

        private void StartTurn(Room room)
        {
            long shot = 1000 * (long)Stage(room.StageID)["settings"]["shotTime"];
            Say(room, TurnStart, 0, new JsonObject { ["id"] = ++room.TurnID, ["u"] = room.OnTurn, ["a"] = 0, ["w"] = (long)Play(room.StageID)["waitMs"], ["s"] = shot });
        }

        /// <summary>Ends the match once: the winner gets the stage prize in coins, every player the stage XP and any level reached
        /// its reward (event 70), then MatchEnd.</summary>
        public void End(Room room, long winner, short loserStatus = 2)
        {
            if (room.Ended) return;
            room.Ended = true;
            JsonObject stage = Play(room.StageID);
            foreach (Player p in room.Players)
            {
                long coins = p.ID == winner ? (long)stage["prize"] : 0, cash = 0;
                p.Experience += (long)stage["xp"];
                JsonNode next;
                while ((next = content["levels"].AsArray().FirstOrDefault(l => (long)l["id"] == p.Level + 1 && (long)l["xp"] <= p.Experience)) != null)
                {
                    p.Level++;
                    coins += (long?)next["rsc"] ?? 0;
                    cash += (long?)next["rhc"] ?? 0;
                }
                p.Coins += coins;
                p.Cash += cash;
                p.MatchesPlayed++;
                if (p.ID == winner) p.MatchesWon++;
                p.BestMatchXp = Math.Max(p.BestMatchXp, (long)stage["xp"]);
                p.WinningsCoins += coins;
                p.WinningsCash += cash;
                PushUserChange(p, 7, cash, coins);
            }
            JsonArray players = new JsonArray(UserIDs(room).Select(id => (JsonNode)new JsonObject { ["userID"] = id, ["stageID"] = room.StageID, ["status"] = id == winner ? 1 : loserStatus }).ToArray());
            Say(room, MatchEnd, 0, new JsonObject { ["matchID"] = room.ID, ["players"] = players });
            rooms.Remove(room.ID);
        }

        private Room RoomOf(Call c)
        {
            Room room;
            string id;
            if (!c.Headers.TryGetValue("RI", out id) || !rooms.TryGetValue(id, out room) || !room.Players.Contains(c.Session.Player)) throw new ServiceException("no room " + id);
            return room;
        }

        /// <summary>Room.Send: the client's moves go to the other player; confirms start the turns; give-up ends the match.</summary>
        public void Send(Room room, Player from, JsonObject message)
        {
            short type = (short)message["type"];
            if (type == MatchStartConfirm)
            {
                room.Confirmed.Add(from.ID);
                if (room.Confirmed.Count == room.Players.Count)
                {
                    Say(room, HandshakeDone, 0, new JsonObject { ["matchID"] = room.ID });
                    StartTurn(room);
                }
            }
            else if (type == GiveUp)
            {
                End(room, UserIDs(room).First(id => id != from.ID), 3);
            }
            else
            {
                Say(room, type, from.ID, message["data"]?.DeepClone());
            }
        }

        private void RegisterRooms()
        {
            methods["Lobby.Join"] = c => Join(c.Session.Player, c.Text(0), c.Text(1), c.Table(3));
            methods["Lobby.Leave"] = c =>
            {
                Waiting w;
                if (lobby.TryGetValue(c.Text(0), out w) && w.Player == c.Session.Player && w.Token == c.Text(1))
                {
                    lobby.Remove(c.Text(0));
                    Fee(c.Session.Player, w.StageID, 1);
                }
                return null;
            };
            methods["Room.Connect"] = c =>
            {
                Room room = RoomOf(c);
                if (room.Messages.Count == 0)
                {
                    room.OnTurn = UserIDs(room).ElementAt(new Random().Next(2));
                    foreach (long id in UserIDs(room))
                    {
                        // ConnectEventData {user: RoomUser {accessTime, ..., user}}; the bot is a bare user of its own.
                        JsonObject user = id == BotID ? new JsonObject { ["userID"] = BotID, ["nick"] = "Bot" } : UserJson(room.Players.First(p => p.ID == id), true, true);
                        Say(room, UserConnect, id, new JsonObject { ["user"] = new JsonObject { ["accessTime"] = Now(), ["user"] = user } }, false);
                    }
                    Say(room, MatchStart, 0, MatchJson(room), false);
                }
                return new JsonObject { ["roomID"] = room.ID, ["time"] = Now(), ["key"] = room.Key, ["messages"] = new JsonArray(room.Messages.Select(m => m.DeepClone()).ToArray()) };
            };
            methods["Room.Ping"] = c => new JsonObject { ["value"] = c.Arg(0)?.ToString() };
            methods["Room.Send"] = c => { Send(RoomOf(c), c.Session.Player, c.Table(0)); return null; };
            methods["Room.GetMessages"] = c => new JsonArray(RoomOf(c).Messages.Where(m => (long)m["id"] > c.Long(0)).Select(m => m.DeepClone()).ToArray());
            methods["Room.Disconnect"] = c =>
            {
                Room room;
                if (!rooms.TryGetValue(c.Headers.ContainsKey("RI") ? c.Headers["RI"] : "", out room) || !room.Players.Contains(c.Session.Player)) return null;
                Say(room, RoomDisconnect, c.Session.Player.ID, new JsonObject { ["userID"] = c.Session.Player.ID });
                End(room, UserIDs(room).FirstOrDefault(id => id != c.Session.Player.ID), 3);
                return null;
            };
        }
    }
}
