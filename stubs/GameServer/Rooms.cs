// Stands in for the game's server: the lobby (Lobby.Join/Leave, event 50 when a room is found) and the rooms
// (Room.Connect/Send/Disconnect, room messages as event 60). Two clients waiting for the same stage meet; a PvE
// stage, a forced bot or nobody else waiting gives a bot (played by the client, per its code) as the opponent.
// The match itself is judged in Matches.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms;

namespace GameServer
{
    public sealed partial class Server
    {
        public sealed class Room
        {
            public string ID, Key;
            public short StageID;
            /// <summary>The humans in the room; the bot, if any, is played by their client.</summary>
            public readonly List<Player> Players = new List<Player>();
            public Player Bot;
            public readonly List<JsonObject> Messages = new List<JsonObject>();
            public readonly HashSet<long> Confirmed = new HashSet<long>(), Rematch = new HashSet<long>();
            public Match Match;
            public int MatchCount;
            public short TurnID, TurnConfirmed;
            public bool BallInHand;
            public Timer Clock;
            public IEnumerable<Player> Users { get { return Bot == null ? Players : Players.Concat(new[] { Bot }); } }
        }

        private sealed class Waiting { public Player Player; public string Token; public short StageID; public Timer BotTimer; }

        private readonly Dictionary<string, Waiting> lobby = new Dictionary<string, Waiting>();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        private readonly Random random = new Random();
        private int nextRoom;

        private JsonObject Stage(long stageID)
        {
            JsonNode stage = content["game"]["profile"]["value"]["stages"].AsArray().FirstOrDefault(s => (long)s["id"] == stageID);
            if (stage == null) throw new ServiceException("no stage " + stageID);
            return stage.AsObject();
        }

        /// <summary>What the client's stage doesn't carry: the winner's prize and the XP of a played match.</summary>
        private JsonObject Play(long stageID) { return content["stagePlay"][stageID.ToString()].AsObject(); }

        private void Fee(Player p, long stageID, int sign) { Move(p, Stage(stageID)["entryFee"].AsObject(), sign, ActBet); }

        /// <summary>The bot of a PvE stage is its robot; else one of the content's bots at random.</summary>
        private Player BotFor(short stageID)
        {
            JsonObject stage = Stage(stageID);
            long robot = (long?)stage["robotID"] ?? 0;
            List<Player> bots = players.Values.Where(p => Drarorel.Multiplayer.Users.AIPlayer.IsAI(p.ID)).ToList();
            return bots.FirstOrDefault(b => b.ID == robot) ?? bots[random.Next(bots.Count)];
        }

        /// <summary>Lobby.Join(key, token, flags, props{stageID, forceBot}): the entry fee is paid, then a waiting player of
        /// the same key is met; a PvE stage or forceBot gets the bot at once, else the player waits (the bot comes after a while).</summary>
        public JsonObject Join(Player p, string key, string token, JsonObject props)
        {
            short stageID = props["stageID"] == null ? (short)0 : (short)props["stageID"];
            bool pve = (int?)Stage(stageID)["type"] == 1;
            Fee(p, stageID, -1);
            Waiting other, me = new Waiting { Player = p, Token = token, StageID = stageID };
            if (pve || (bool?)props["forceBot"] == true)
            {
                Found(new[] { me }, key, BotFor(stageID));
            }
            else if (lobby.TryGetValue(key, out other) && other.Player != p)
            {
                lobby.Remove(key);
                other.BotTimer.Dispose();
                Found(new[] { other, me }, key, null);
            }
            else
            {
                lobby[key] = me;
                me.BotTimer = new Timer(_ => { lock (sync) { Waiting w; if (lobby.TryGetValue(key, out w) && w == me) { lobby.Remove(key); Found(new[] { me }, key, BotFor(stageID)); } } },
                    null, (int)content["lobby"]["botAfterMs"], Timeout.Infinite);
            }
            return new JsonObject { ["timeout"] = (long)content["lobby"]["timeoutMs"], ["group"] = key };
        }

        /// <summary>Opens the room and tells each player by event 50 {tokenID, key, status FoundServer, roomServer, roomID}.</summary>
        private void Found(Waiting[] who, string key, Player bot)
        {
            // A room id is the client's Identifier: a number.
            Room room = new Room { ID = (++nextRoom).ToString(), Key = key, StageID = who[0].StageID, Bot = bot };
            room.Players.AddRange(who.Select(w => w.Player));
            rooms[room.ID] = room;
            foreach (Waiting w in who)
            {
                Push(w.Player.Session, Drarorel.Multiplayer.Users.Events.EventType.LOBBY, new JsonObject { ["tokenID"] = w.Token, ["key"] = key, ["status"] = 1,
                    ["roomServer"] = new JsonObject { ["http"] = new JsonObject { ["url"] = BaseUrl + "gw/" } }, ["roomID"] = room.ID });
            }
        }

        /// <summary>A room message {roomID, id, createTime, type, flags, from, to, data, turnID (from protocol 40300: the room's
        /// turn)}, kept and pushed (event 60) to the given players (by default every human but the sending connection's).</summary>
        private JsonObject Say(Room room, short type, long from, JsonNode data, Player except = null, IEnumerable<Player> to = null, bool push = true)
        {
            JsonObject m = new JsonObject { ["roomID"] = room.ID, ["id"] = room.Messages.Count + 1, ["createTime"] = Now(), ["type"] = type, ["from"] = from, ["data"] = data,
                ["turnID"] = room.TurnID };
            room.Messages.Add(m);
            foreach (Player p in (to ?? room.Players).Where(p => push && p != except))
            {
                Push(p.Session, Drarorel.Multiplayer.Users.Events.EventType.RoomDataEvent, m.DeepClone());
            }
            return m;
        }

        private Room RoomOf(Call c)
        {
            Room room;
            string id;
            if (!c.Headers.TryGetValue("RI", out id) || !rooms.TryGetValue(id, out room) || !room.Players.Contains(c.Session.Player)) throw new ServiceException("no room " + id);
            return room;
        }

        /// <summary>Room.Send: confirms start the match and the turns, a shot is judged, give-up ends the match, a sync is
        /// answered to its sender; the rest (aim, ball moves, shot start, chat, turn confirms) goes to the other player.</summary>
        public void Send(Room room, Player from, JsonObject message)
        {
            short type = (short)message["type"];
            JsonNode data = message["data"]?.DeepClone();
            // The client sends its bot's moves under the bot's id.
            long sender = room.Bot != null && (long?)message["from"] == room.Bot.ID ? room.Bot.ID : from.ID;
            bool playing = room.Match != null && !room.Match.HasEnded;
            if (type == RoomMessageDataTypes.RoomDisconnect)
            {
                Say(room, type, from.ID, data, from);
                Leave(room, from);
                return;
            }
            if (type == RoomMessageDataTypes.MatchSync)
            {
                Say(room, type, 0, data, to: new[] { from });
                return;
            }
            if (type == RoomMessageDataTypes.Reroll)
            {
                AskRematch(room, from, data);
                return;
            }
            if (!playing) throw new ServiceException("no match running in room " + room.ID);
            switch (type)
            {
                case RoomMessageDataTypes.MatchStartConfirm:
                    if (room.Confirmed.Add(from.ID) && room.Confirmed.Count == room.Players.Count)
                    {
                        Say(room, RoomMessageDataTypes.HandshakeDone, 0, new JsonObject { ["matchID"] = room.Match.MatchID });
                        StartTurn(room, 0);
                    }
                    break;
                case RoomMessageDataTypes.TurnStartConfirm:
                    room.TurnConfirmed = room.TurnID;
                    Arm(room, ShotSeconds(room) + Grace());
                    Say(room, type, sender, data, from);
                    break;
                case RoomMessageDataTypes.ShotStart:
                    room.Clock?.Dispose();
                    Say(room, type, sender, data, from);
                    break;
                case RoomMessageDataTypes.Shot:
                    Judge(room, sender, Wire.From<Drarorel.Multiplayer.Rooms.Messages.ShotData>(data ?? new JsonObject()));
                    break;
                case RoomMessageDataTypes.MoveBall:
                    PlaceBall(room, sender, Wire.From<Drarorel.Multiplayer.Rooms.Messages.BallMoveData>(data ?? new JsonObject()));
                    Say(room, type, sender, data, from);
                    break;
                case RoomMessageDataTypes.GiveUp:
                    End(room, room.Match.Players.First(x => x.UserID != from.ID).UserID, MatchPlayerStatus.GaveUp);
                    break;
                default:
                    Say(room, type, sender, data, from);
                    break;
            }
        }

        /// <summary>A player gone from the room (left, or its connection dropped): the others get RoomDisconnect {userID}.</summary>
        private void Drop(Room room, Player p)
        {
            Say(room, RoomMessageDataTypes.RoomDisconnect, p.ID, new JsonObject { ["userID"] = p.ID }, p);
            Leave(room, p);
        }

        /// <summary>A player leaving a running match loses it as disconnected; the room goes once no human is left.</summary>
        private void Leave(Room room, Player p)
        {
            if (room.Match != null && !room.Match.HasEnded) End(room, room.Match.Players.First(x => x.UserID != p.ID).UserID, MatchPlayerStatus.Disconnected);
            room.Players.Remove(p);
            if (room.Players.Count == 0)
            {
                room.Clock?.Dispose();
                rooms.Remove(room.ID);
            }
        }

        /// <summary>Reroll after a match: passed to the other human; once every human asked, both pay the stage's fee
        /// again and a new match starts in the same room. A bot never answers (the client refuses for it).</summary>
        private void AskRematch(Room room, Player from, JsonNode data)
        {
            if (room.Match == null || !room.Match.HasEnded) throw new ServiceException("the match in room " + room.ID + " is still running");
            room.Rematch.Add(from.ID);
            Say(room, RoomMessageDataTypes.Reroll, from.ID, data, from);
            if (room.Bot != null || room.Players.Count < 2 || room.Rematch.Count < room.Players.Count) return;
            foreach (Player p in room.Players) Fee(p, room.StageID, -1);
            StartMatch(room, true);
        }

        private void RegisterRooms()
        {
            // Stored players without a client: every new player's friend.
            foreach (JsonNode f in content["friends"].AsArray())
            {
                players[(long)f["userID"]] = new Player { ID = (long)f["userID"], Nick = (string)f["nick"], Avatar = content["newUser"]["gameAvatar"].DeepClone().AsObject(),
                    FreeCoins = new JsonObject() };
            }
            // The bots (user ids 901-999, as the client's AIPlayer knows them) with the profile its AI reads.
            foreach (JsonNode b in content["bots"].AsArray())
            {
                players[(long)b["userID"]] = new Player { ID = (long)b["userID"], Nick = (string)b["nick"], Profile = b["profile"].DeepClone().AsObject(), Avatar = content["newUser"]["gameAvatar"].DeepClone().AsObject(),
                    FreeCoins = new JsonObject() };
            }
            methods["Lobby.Join"] = c => Join(c.Session.Player, c.Text(0), c.Text(1), c.Table(3));
            methods["Lobby.Leave"] = c =>
            {
                Waiting w;
                if (lobby.TryGetValue(c.Text(0), out w) && w.Player == c.Session.Player && w.Token == c.Text(1))
                {
                    lobby.Remove(c.Text(0));
                    w.BotTimer.Dispose();
                    Fee(c.Session.Player, w.StageID, 1);
                }
                return null;
            };
            methods["Room.Connect"] = c =>
            {
                Room room = RoomOf(c);
                if (room.Match == null)
                {
                    foreach (Player p in room.Users)
                    {
                        // ConnectEventData {user: RoomUser {accessTime, clientVersion, status Online, role (Player, the bot Computer),
                        // connection Room, latency, user}}.
                        JsonObject user = new JsonObject { ["accessTime"] = Now(), ["clientVersion"] = "", ["status"] = 2, ["role"] = p == room.Bot ? 4 : 2,
                            ["connection"] = 1, ["latency"] = 0, ["user"] = UserJson(p, true, true) };
                        Say(room, RoomMessageDataTypes.UserConnect, p.ID, new JsonObject { ["user"] = user }, push: false);
                    }
                    StartMatch(room, false);
                }
                return new JsonObject { ["roomID"] = room.ID, ["time"] = Now(), ["key"] = room.Key, ["messages"] = new JsonArray(room.Messages.Select(m => m.DeepClone()).ToArray()) };
            };
            methods["Room.Ping"] = c => new JsonObject { ["value"] = c.Arg(0)?.ToString() };
            methods["Room.Send"] = c => { Send(RoomOf(c), c.Session.Player, c.Table(0)); return null; };
            methods["Room.GetMessages"] = c => new JsonArray(RoomOf(c).Messages.Where(m => (long)m["id"] > c.Long(0)).Select(m => m.DeepClone()).ToArray());
            methods["Room.Disconnect"] = c =>
            {
                Room room;
                Player p = c.Session.Player;
                if (!rooms.TryGetValue(c.Headers.ContainsKey("RI") ? c.Headers["RI"] : "", out room) || !room.Players.Contains(p)) return null;
                Drop(room, p);
                return null;
            };
        }
    }
}
