// Stands in for the game's server: the match in a room, judged by the project's own 006 rules (RulesEvaluator,
// SkillShotEvaluator) on the client's own model (Match, ShotData, ShotResultData, MatchEnd), written and read with
// the client's own JSON writer and reader. Turns have a clock: a turn nobody shoots in ends as a timeout foul; between two
// humans, a turn whose player's client never confirms its start ends the match as that player's disconnect.
// The winner gets the stage's prize in coins; every human gets XP (the stage's plus the match score) and stars.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Drarorel.Collections;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Rules;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.SkillShots;
using Drarorel.Serialization;
using Drarorel.Serialization.Json;

namespace GameServer
{
    // The game's global Ball and ShotData would hide the model's here.
    using Ball = Drarorel.Multiplayer.Simulation.Ball;
    using ShotData = Drarorel.Multiplayer.Rooms.Messages.ShotData;

    /// <summary>The client's own serializer between its model objects and the stand-in's JSON trees, at the protocol version the
    /// client's config names (its code's newest forms).</summary>
    public static class Wire
    {
        public const int Version = 40500;

        public static JsonNode Node(ISerializable value)
        {
            JsonBuilder builder = new JsonBuilder();
            builder.Serialize(Version, value);
            return JsonNode.Parse(builder.ToString());
        }

        public static T From<T>(JsonNode node) where T : ISerializable, new()
        {
            JsonParser parser = new JsonParser();
            parser.Deserialize(Version, node.ToJsonString());
            return parser.To<T>();
        }
    }

    public sealed partial class Server
    {
        private Stage StageModel(short stageID) { return Wire.From<Stage>(Stage(stageID)); }

        private int ShotSeconds(Room room) { return (int)Stage(room.StageID)["settings"]["shotTime"]; }

        private int Grace() { return (int)content["turn"]["graceSeconds"]; }

        /// <summary>The player's active cue as the match shows it (the content's first cue for one who owns none).</summary>
        private Cue CueOf(Player p)
        {
            JsonObject owned = p.Products.FirstOrDefault(o => (long)o["id"] == p.ActiveCueID);
            JsonObject product = GameProduct(owned != null ? (long)owned["productID"] : (long)content["game"]["products"]["value"].AsArray().First(x => (string)x["group"] == "cue")["id"]);
            return Wire.From<Cue>(product);
        }

        /// <summary>A new match of the room's users on the stage's game type, the balls racked by the client's own table,
        /// a random player to break; MatchStart is kept in the room (and pushed for a rematch).</summary>
        private void StartMatch(Room room, bool push)
        {
            room.MatchCount++;
            room.Confirmed.Clear();
            room.Rematch.Clear();
            room.BallInHand = false;
            Match m = new Match((GameType)(byte)(int)Stage(room.StageID)["settings"]["gameType"], room.ID + "." + room.MatchCount);
            foreach (Player p in room.Users)
            {
                m.Players.Add(new MatchPlayer { UserID = p.ID, StageID = room.StageID, State = MatchPlayerState.Playing, Cue = CueOf(p) });
            }
            int first = random.Next(m.Players.Count);
            m.OnTurn = (byte)first;
            m.OnWait = (byte)(1 - first);
            m.StartingPlayerID = m.Players[first].UserID;
            room.Match = m;
            Say(room, RoomMessageDataTypes.MatchStart, 0, Wire.Node(m), push: push);
            if (room.Players.Count > 1)
            {
                room.Clock?.Dispose();
                room.Clock = new Timer(_ => { lock (sync) Cancel(room, m); }, null, (int)content["lobby"]["handshakeMs"], Timeout.Infinite);
            }
        }

        /// <summary>Two humans whose match start isn't confirmed by both in time: the match is cancelled (ServerControl
        /// MatchCancelled, after which the client looks for a bot), the fees go back and the room closes.</summary>
        private void Cancel(Room room, Match m)
        {
            if (room.Match != m || m.HasEnded || room.Confirmed.Count == room.Players.Count) return;
            m.HasEnded = true;
            Say(room, RoomMessageDataTypes.ServerControlCommand, 0, Wire.Node(new ServerCtrlData(ServerCtrlData.ActionReason.MatchCancelled,
                new Drarorel.Collections.CustomTable { { "matchType", "random" } })));
            foreach (Player p in room.Players) Fee(p, room.StageID, 1);
            rooms.Remove(room.ID);
        }

        /// <summary>TurnStart {id, u, a, w, s} (seconds: the last shot's playback, the wait, the stage's shot time) and the turn's clock.</summary>
        private void StartTurn(Room room, int animation)
        {
            Match m = room.Match;
            int wait = (int)content["turn"]["waitSeconds"];
            room.TurnID++;
            Say(room, RoomMessageDataTypes.TurnStart, 0, Wire.Node(new TurnStartData(room.TurnID, m.Players[m.OnTurn].UserID, animation, wait, ShotSeconds(room))));
            Player human = room.Players.FirstOrDefault(p => p.ID == m.Players[m.OnTurn].UserID);
            if (room.Players.Count > 1 && human != null) Watch(room, human, animation + wait + 2 * Grace());
            else Arm(room, animation + wait + ShotSeconds(room) + Grace());
        }

        /// <summary>Between two humans the client on turn confirms its turn start (TurnStartConfirm) once the last shot's
        /// playback is over; one that doesn't within the playback, the wait and twice the grace has lost its connection.</summary>
        private void Watch(Room room, Player p, int seconds)
        {
            room.Clock?.Dispose();
            short turn = room.TurnID;
            room.Clock = new Timer(_ =>
            {
                lock (sync) if (room.TurnID == turn && room.TurnConfirmed != turn && rooms.ContainsKey(room.ID) && room.Players.Contains(p)) Drop(room, p);
            }, null, seconds * 1000, Timeout.Infinite);
        }

        private void Arm(Room room, int seconds)
        {
            room.Clock?.Dispose();
            short turn = room.TurnID;
            room.Clock = new Timer(_ => { lock (sync) TimeOut(room, turn); }, null, seconds * 1000, Timeout.Infinite);
        }

        /// <summary>Nobody shot in time: a foul (F_TimeOut), the other player gets the ball in hand.</summary>
        private void TimeOut(Room room, short turn)
        {
            Match m = room.Match;
            if (m == null || m.HasEnded || room.TurnID != turn || !rooms.ContainsKey(room.ID)) return;
            long shooter = m.Players[m.OnTurn].UserID;
            m.ShotStart();
            m.TurnResult.Status = ShotResultStatus.F_TimeOut;
            m.Players[m.OnTurn].PocketedBallsInRow = 0;
            m.SwitchTurn();
            Result(room, shooter, m.TurnResult, new Collection<SkillShotScore>(), 0, 0);
        }

        /// <summary>Shot {finalPositions, eventData, ...} of the player on turn: the 006 rules judge its events, the balls
        /// left on the table stand where the shooter's simulation put them, a fouled-in cue ball comes back, skill shots score.</summary>
        public void Judge(Room room, long shooter, ShotData shot)
        {
            Match m = room.Match;
            MatchPlayer player = m.Players[m.OnTurn];
            if (player.UserID != shooter) throw new ServiceException("player " + shooter + " is not on turn");
            room.Clock?.Dispose();
            EventData[] events = shot.EventData ?? new EventData[0];
            RulesResult result = RulesEvaluator.Instance.Evaluate(m, shooter, events);
            Vector2i[] final = shot.FinalPositions ?? new Vector2i[0];
            for (int i = 0; i < m.Balls.Length && i < final.Length; i++)
            {
                if (m.Balls[i].State == BallState.Live && final[i] != null) m.Balls[i].Set(final[i].X, final[i].Y);
            }
            foreach (Ball ball in m.TurnPocketedBalls) ball.Pocket(ball.PocketID, shooter);
            // The rules don't put a pocketed cue ball down; it is, so that the foul returns it to the table.
            EventData cue = events.FirstOrDefault(e => e.EventType == ShotEventType.BallPocketed && e.BallId < m.Balls.Length && m.Balls[e.BallId].Type == BallTypes.Cue);
            if (cue != null && result.State == ShotResultState.Foul) m.Balls[cue.BallId].Pocket(cue.PairId);
            RulesEvaluator.Instance.ReturnBalls(m);

            Collection<SkillShotScore> skills = new Collection<SkillShotScore>();
            long delta = 0;
            if (result.State == ShotResultState.Correct || result.State == ShotResultState.Won)
            {
                int boost = (int)Stage(room.StageID)["settings"]["scoreBoost"];
                foreach (short id in SkillShotEvaluator.Instance.Evaluate(m, player, events))
                {
                    long score = (long?)content["skillShotScores"][id.ToString()] ?? 0;
                    skills.Add(new SkillShotScore(id, score, score * (boost - 1)));
                    delta += score * boost;
                }
            }
            player.Score += delta;
            int animation = shot.DeviceFrameRate > 0 ? (shot.AnimationFrameCount + shot.DeviceFrameRate - 1) / shot.DeviceFrameRate : 0;
            Result(room, shooter, result, skills, delta, animation);
        }

        /// <summary>ShotResult (and ReturnBall for a ball put back) to both sides, then the match end (once there's a winner) or the next turn.</summary>
        private void Result(Room room, long shooter, RulesResult result, Collection<SkillShotScore> skills, long delta, int animation)
        {
            Match m = room.Match;
            MatchPlayer next = m.Players[m.OnTurn];
            Collection<Ball> pocketed = new Collection<Ball>();
            foreach (Ball ball in m.TurnPocketedBalls ?? new Collection<Ball>()) pocketed.Add(ball);
            Collection<Vector2i> positions = new Collection<Vector2i>();
            foreach (Ball ball in m.Balls) positions.Add(new Vector2i(ball.Position.X, ball.Position.Y));
            ShotResultData data = new ShotResultData { PlayerID = shooter, NextPlayerID = next.UserID, NextPlayerBallType = next.BallType, State = result.State,
                Status = result.Status, ScoreDelta = delta, Score = m.GetPlayerByID(shooter).Score, SkillShots = skills, PocketedBalls = pocketed, FinalPositions = positions };
            Say(room, RoomMessageDataTypes.ShotResult, 0, Wire.Node(data));
            // A ball the rules put back (the cue ball after a foul) goes out as ReturnBall: the clients put it back in their physics.
            foreach (Ball ball in pocketed.Where(b => b.State == BallState.Live)) Say(room, RoomMessageDataTypes.ReturnBall, 0, Wire.Node(ball));
            room.BallInHand = result.State == ShotResultState.Foul;
            if (m.Winner != null) End(room, m.Winner.UserID, MatchPlayerStatus.Lost);
            else StartTurn(room, animation);
        }

        /// <summary>MoveBall of the player on turn with the ball in hand: the cue ball stands where it was put.</summary>
        private void PlaceBall(Room room, long sender, BallMoveData move)
        {
            Match m = room.Match;
            if (!room.BallInHand || m.Players[m.OnTurn].UserID != sender || move.Position == null || move.BallId >= m.Balls.Length) return;
            m.Balls[move.BallId].Set(move.Position.X, move.Position.Y);
        }

        /// <summary>Ends the match once: MatchEnd {matchID, players (status, score, stars)}, then for each human the winner's
        /// prize (event 70), the XP and any level reached with its reward (events 101 and 70), the stars (104), the stats (100).</summary>
        public void End(Room room, long winner, MatchPlayerStatus loserStatus)
        {
            Match m = room.Match;
            if (m == null || m.HasEnded) return;
            m.HasEnded = true;
            room.Clock?.Dispose();
            Stage stage = StageModel(room.StageID);
            MatchEnd end = new MatchEnd { MatchID = m.MatchID };
            foreach (MatchPlayer mp in m.Players)
            {
                mp.State = MatchPlayerState.Finished;
                mp.Status = mp.UserID == winner ? MatchPlayerStatus.Won : loserStatus;
                mp.Stars = (short)stage.GetStarCount(mp.Score);
                end.Players.Add(mp);
            }
            foreach (Player p in room.Players.ToList()) WearCue(p);
            Say(room, RoomMessageDataTypes.MatchEnd, 0, Wire.Node(end));
            foreach (Player p in room.Players.ToList())
            {
                Reward(p, m.GetPlayerByID(p.ID), room.StageID);
            }
        }

        private void Reward(Player p, MatchPlayer mp, short stageID)
        {
            JsonObject play = Play(stageID);
            bool won = mp.Status == MatchPlayerStatus.Won;
            p.MatchesPlayed++;
            if (won)
            {
                long prize = (long)play["prize"];
                p.MatchesWon++;
                p.Coins += prize;
                p.WinningsCoins += prize;
                PushUserChange(p, ActWin, 0, prize);
            }
            long xp = (long)play["xp"] + mp.Score, coins = 0, cash = 0;
            p.Experience += xp;
            p.BestMatchXp = Math.Max(p.BestMatchXp, xp);
            JsonNode next;
            while ((next = content["levels"].AsArray().FirstOrDefault(l => (long)l["id"] == p.Level + 1 && (long)l["xp"] <= p.Experience)) != null)
            {
                p.Level++;
                coins += (long?)next["rsc"] ?? 0;
                cash += (long?)next["rhc"] ?? 0;
            }
            Push(p.Session, Drarorel.Multiplayer.Events.EventIdentifier.XPChange,
                new JsonObject { ["xp"] = p.Experience, ["xpd"] = xp, ["l"] = p.Level, ["r"] = Rank(p), ["rco"] = coins, ["rca"] = cash });
            if (coins != 0 || cash != 0)
            {
                p.Coins += coins;
                p.Cash += cash;
                PushUserChange(p, ActLevelUp, cash, coins);
            }
            if (mp.Stars > 0)
            {
                p.Stars += mp.Stars;
                Push(p.Session, Drarorel.Multiplayer.Events.EventIdentifier.StarsChange, new JsonObject { ["s"] = p.Stars, ["sd"] = (int)mp.Stars });
            }
            Push(p.Session, Drarorel.Multiplayer.Events.EventIdentifier.UserStatsChange, new JsonObject { ["s"] = Stats(p) });
            CountChallenge(p, mp);
        }
    }
}
