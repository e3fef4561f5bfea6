using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.AI;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Drarorel.Multiplayer.Game;
using MatchPlayerStatus = Drarorel.Multiplayer.Matches.MatchPlayerStatus;
using Assets.Scripts.Utils;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>
    /// A match between two players: the test's program and a second one (Isolated, its own guest) pick the
    /// same stage, the server stand-in pairs them, they play turns both ways (each side plays the other's shot back),
    /// chat (as friends, typed text too), one gives up, and the rematch both then ask for is refused (a give-up ends the
    /// pairing). The second program also meets players of the server's own client protocol who never take the room or
    /// whose connection drops, and one who loses a match played out and accepts the rematch it is asked for.
    /// </summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class PvpTests
    {
        readonly GameFixture game;

        public PvpTests(GameFixture game) { this.game = game; }

        [Fact]
        public void PvpMatch_PairsTwoPlayersWhoShootBothWaysChatAndGiveUp()
        {
            game.ToClub();
            var told = new BlockingCollection<string>();
            var tell = new BlockingCollection<string>();
            Isolated other = Isolated.Start(typeof(PvpTests).FullName, nameof(Opponent), game.Port, (Action<string>)told.Add, tell);
            try
            {
                long opponent = long.Parse(Await(game, told, "club", other));
                // The two are friends, so typed chat is open between them.
                AccountTests.TakeAsFriend(game, opponent);
                tell.Add("play " + PoolRoot.Model.Owner.UserID);
                MatchTests.Play(game);

                // The lobby pairs the two: each side's match has the other as its opponent.
                Assert.True(game.RunUntil(() => game.State is MatchStateCtrl, 60), "no match started; states: " + Seen(game));
                long owner = PoolRoot.Model.Owner.UserID;
                Assert.Equal(opponent, PoolRoot.Model.Opponent.UserID);
                Assert.Equal(owner.ToString(), Await(game, told, "match", other));

                // Turns both ways: each side shoots on its turn and the server judges; the opponent's shot is played back
                // here from its ShotStart.
                var judged = new List<long>();
                int replayed = 0;
                Action<ShotResultEvent> onResult = e => judged.Add(e.Data.PlayerID);
                Action<PlayShotEvent> onPlay = e => { if (PoolRoot.Model.Match.GetUserOnTurn().UserID == opponent) replayed++; };
                PoolRoot.Observer.AddListener(onResult);
                PoolRoot.Observer.AddListener(onPlay);
                try { Assert.True(Turns(game, () => judged.Contains(owner) && judged.Contains(opponent), 180), "judged shots: " + string.Join(",", judged)); }
                finally { PoolRoot.Observer.RemoveListener(onResult); PoolRoot.Observer.RemoveListener(onPlay); }
                Assert.True(replayed > 0, "the opponent's shot was not played back");

                // A preset message from the chat panel arrives on the other side.
                MatchTests.Shown("ButtonChat").onClick.Invoke();
                Assert.True(game.RunUntil(() => MatchTests.Shown("Button", "ChatItemBubble") != null, 5), "the chat panel shows no message");
                var bubble = UnityEngine.Object.FindObjectsOfType<ChatItemBubbleMediator>().First();
                string text = bubble.View.Text.text;
                bubble.View.Button.onClick.Invoke();
                Assert.Equal(text, Await(game, told, "chat", other));
                // Between friends the panel also takes typed text, which arrives as typed.
                MatchTests.Shown("ButtonChat").onClick.Invoke();
                UnityEngine.UI.InputField input = null;
                Assert.True(game.RunUntil(() => (input = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>().FirstOrDefault(i => i.name == "Input" && i.gameObject.activeInHierarchy)) != null, 5), "no text field");
                input.text = "Rematch after this?";
                MatchTests.Shown("SendButton").onClick.Invoke();
                Assert.Equal("Rematch after this?", Await(game, told, "typed", other));

                // The owner gives up: the other side wins; both are on the after-match screen.
                MatchTests.GiveUp(game);
                Assert.True(game.RunUntil(() => AfterMatch(game), 30), "no match end; states: " + Seen(game));
                Assert.Equal(opponent, PoolRoot.Model.Match.Winner.UserID);
                Assert.Equal(opponent.ToString(), Await(game, told, "after", other));

                // A rematch is asked only between players who played the match out: after a give-up, play again is
                // answered on both sides as refused, and both leave for the club.
                tell.Add("rematch");
                Assert.Equal(Refused, PlayAgainRefused(game));
                Assert.Equal(Refused, Await(game, told, "refused", other));
                ToClubAfterMatch(game);
                tell.Add("done");
                Await(game, told, "club", other);
                other.Join(60);
            }
            finally
            {
                tell.Add("stop");
            }
        }

        [Fact]
        public void AMatchPlayedOut_EndsInARematchBothAskFor()
        {
            // A second program (the shared one stays in the club and wins nothing) meets a player of the server's own
            // protocol, who pots the black early on its first turn and so loses; the program asks for a rematch on the
            // after-match screen, the other accepts, and both are in a new match.
            game.ToClub();
            var told = new BlockingCollection<string>();
            Isolated winner = Isolated.Start(typeof(PvpTests).FullName, nameof(Rematch), game.Port, (Action<string>)told.Add, new BlockingCollection<string>());
            string[] stage = Await(game, told, "lobby", winner).Split(' ');
            Task loser = Task.Run(() => LoseThenAcceptRematch(stage, told));
            Assert.True(game.RunUntil(() => loser.IsCompleted || !winner.IsAlive, 150), "the rematch did not start");
            if (loser.IsFaulted || !winner.IsAlive) winner.Join(30);
            loser.GetAwaiter().GetResult();
            Await(game, told, "won", winner);
            Await(game, told, "rematch", winner);
            winner.Join(60);
        }

        /// <summary>A player of the server's protocol: joins the stage, takes the room, confirms each turn of its own and
        /// pots the black (once the other program shows the match); after the match end it answers the other's rematch
        /// request with its own and confirms the new match's start until the handshake is done.</summary>
        void LoseThenAcceptRematch(string[] stage, BlockingCollection<string> told)
        {
            using var c = new GameServerTests.Client(game.Port);
            long me = (long)c.Login()["user"]["userID"];
            string room = c.JoinRoom(stage[0], stage[1], "raw");
            c.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0);
            Action<int, string> send = (type, data) => Assert.Null(c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":" + type + ",\"from\":" + me + ",\"data\":" + data + "}", "[]")["error"]);
            send(20, "{}");
            var got = new List<int>();
            bool ended = false, rematch = false, done = false, seen = false;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done)
            {
                Assert.True(clock.Elapsed.TotalSeconds < 120, "messages: " + string.Join(",", got));
                foreach (JsonNode m in c.Events().Where(e => (int)e["type"] == 60).Select(e => e["data"]))
                {
                    int type = (int)m["type"];
                    got.Add(type);
                    if (type == 25 && (long)m["data"]["u"] == me && !ended)
                    {
                        Assert.True(seen || told.TryTake(out string shown, 60000) && (seen = shown == "match"), "the other program shows no match");
                        send(24, "{\"name\":\"\",\"value\":" + (int)m["data"]["id"] + "}");
                        send(31, "{\"eventData\":[{\"e\":1,\"t\":1,\"b\":0,\"p\":9},{\"t\":2,\"b\":8,\"p\":2}]}");
                    }
                    ended |= type == 13;
                    if (type == 14 && ended) send(14, "{}");
                    if (type == 11 && ended) { rematch = true; send(20, "{}"); }
                    done |= type == 21 && rematch;
                }
            }
        }

        /// <summary>The program that wins against the protocol player and asks for the rematch.</summary>
        static void Rematch(int port, Action<string> say, BlockingCollection<string> heard)
        {
            var me = new GameFixture(port);
            try
            {
                me.ToClub();
                Stage stage = MatchTests.Play(me);
                say("lobby " + stage.Settings.Lobby + " " + stage.ID);
                Assert.True(me.RunUntil(() => me.State is MatchStateCtrl, 60), "no match; states: " + Seen(me));
                say("match");
                Assert.True(Turns(me, () => AfterMatch(me), 90), "the match did not end; states: " + Seen(me));
                Assert.Equal(PoolRoot.Model.Owner.UserID, PoolRoot.Model.Match.Winner.UserID);
                Assert.Equal(MatchPlayerStatus.Lost, PoolRoot.Model.Match.GetOpponent().Status);
                say("won");
                string played = PoolRoot.Model.Match.MatchID;
                Assert.True(me.RunUntil(() => MatchTests.Shown("ButtonPlayAgain") != null, 20), "no rematch button; states: " + Seen(me));
                MatchTests.Shown("ButtonPlayAgain").onClick.Invoke();
                Assert.True(me.RunUntil(() => me.State is MatchStateCtrl && PoolRoot.Model.Match.MatchID != played, 40), "no new match; states: " + Seen(me));
                say("rematch");
            }
            finally
            {
                UnityEngine.Application.Quit();
                me.Dispose();
            }
        }

        [Fact]
        public void LeavingTheLobbyWhileSearching_GivesTheFeeBackAndReturnsToTheClub()
        {
            // Nobody else waits on the stage: once back is allowed, the player leaves the search before the bot comes.
            game.ToClub();
            long coins = PoolRoot.Model.Owner.Coins;
            MatchTests.Play(game);
            Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonBack", "ConnectingPopUp") != null, 15), "no back in the search; states: " + Seen(game));
            MatchTests.Shown("ButtonBack", "ConnectingPopUp").onClick.Invoke();
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 30), "states: " + Seen(game));
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins, 10), "the entry fee did not come back: " + coins + " -> " + PoolRoot.Model.Owner.Coins);
        }

        [Fact]
        public void OpponentsWhoNeverComeOrDrop_CancelTheMatchForABotOrAreSeenGone()
        {
            // A second program waits on a stage; players of the server's own protocol join it there (the shared program
            // stays calm in the club).
            game.ToClub();
            var told = new BlockingCollection<string>();
            Isolated waiting = Isolated.Start(typeof(PvpTests).FullName, nameof(Waiting), game.Port, (Action<string>)told.Add, new BlockingCollection<string>());
            // The first is paired but never takes the room: the match start is never confirmed by both, the server
            // cancels it, and the waiting player asks for a bot.
            string[] stage = Await(game, told, "lobby", waiting).Split(' ');
            Meet(stage, false);
            Await(game, told, "bot", waiting);
            // The second takes the room and confirms the start, then goes silent (its connection drops) and never
            // confirms a turn: the server tells the waiting player, which handles it and wins.
            stage = Await(game, told, "lobby", waiting).Split(' ');
            Meet(stage, true);
            Await(game, told, "won", waiting);
            waiting.Join(60);
        }

        /// <summary>A player of the server's own client protocol who joins the stage's lobby, is paired, and takes the
        /// room and confirms the match start (or not), then says nothing more.</summary>
        void Meet(string[] stage, bool confirm)
        {
            var c = new GameServerTests.Client(game.Port);
            c.Login();
            string room = c.JoinRoom(stage[0], stage[1], "silent");
            if (!confirm) return;
            c.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0);
            c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":20}", "[]");
        }

        static void Waiting(int port, Action<string> say, BlockingCollection<string> heard)
        {
            var me = new GameFixture(port);
            try
            {
                me.ToClub();
                Stage stage = MatchTests.Play(me);
                say("lobby " + stage.Settings.Lobby + " " + stage.ID);
                long other = 0;
                Assert.True(me.RunUntil(() => (other = PoolRoot.Model.Opponent?.UserID ?? 0) != 0 && !Drarorel.Multiplayer.Users.AIPlayer.IsAI(other), 30), "not paired; states: " + Seen(me));
                Assert.True(me.RunUntil(() => me.State is MatchStateCtrl, 60), "no match; states: " + Seen(me));
                Assert.True(Drarorel.Multiplayer.Users.AIPlayer.IsAI(PoolRoot.Model.Opponent.UserID), "the opponent is " + PoolRoot.Model.Opponent.UserID);
                MatchTests.GiveUp(me);
                ToClubAfterMatch(me);
                say("bot");

                MatchTests.Play(me);
                say("lobby " + stage.Settings.Lobby + " " + stage.ID);
                Assert.True(me.RunUntil(() => me.State is MatchStateCtrl, 60), "no match; states: " + Seen(me));
                // The disconnect is handled before the match end: the opponent counts as gone and any playback stops.
                int handled = 0;
                Action<StopPlaybackEvent> onStop = e => { if (PoolRoot.Model.Match.GetOpponent().Status == MatchPlayerStatus.Disconnected) handled++; };
                PoolRoot.Observer.AddListener(onStop);
                try { Assert.True(Turns(me, () => AfterMatch(me), 90), "the drop was not seen; states: " + Seen(me)); }
                finally { PoolRoot.Observer.RemoveListener(onStop); }
                Assert.True(handled > 0, "the disconnect was not handled before the match end");
                Assert.Equal(PoolRoot.Model.Owner.UserID, PoolRoot.Model.Match.Winner.UserID);
                Assert.Equal(MatchPlayerStatus.Disconnected, PoolRoot.Model.Match.GetOpponent().Status);
                // Only players who played the match out are asked for a rematch.
                Assert.Equal(Refused, PlayAgainRefused(me));
                say("won");
            }
            finally
            {
                UnityEngine.Application.Quit();
                me.Dispose();
            }
        }

        /// <summary>The other player, in its own program on the same server stand-in.</summary>
        static void Opponent(int port, Action<string> say, BlockingCollection<string> heard)
        {
            var me = new GameFixture(port);
            try
            {
                me.ToClub();
                say("club " + PoolRoot.Model.Owner.UserID);
                AccountTests.TakeAsFriend(me, long.Parse(Await(me, heard, "play")));
                MatchTests.Play(me);
                Assert.True(me.RunUntil(() => me.State is MatchStateCtrl, 60), "no match started on the other side; states: " + Seen(me));
                say("match " + PoolRoot.Model.Opponent.UserID);

                // Shoots on its turns until a chat message arrives, then a typed one.
                var chats = new List<string>();
                Action<ChatMessageEvent> onChat = e => { if (!e.FromOwner) chats.Add(e.Message.Data); };
                PoolRoot.Observer.AddListener(onChat);
                try
                {
                    Assert.True(Turns(me, () => chats.Count > 0, 240), "no chat arrived; states: " + Seen(me));
                    say("chat " + chats[0]);
                    Assert.True(Turns(me, () => chats.Count > 1, 60), "no typed chat arrived; states: " + Seen(me));
                    say("typed " + chats[1]);
                }
                finally { PoolRoot.Observer.RemoveListener(onChat); }
                Assert.True(me.RunUntil(() => AfterMatch(me), 60), "no match end on the other side; states: " + Seen(me));
                say("after " + PoolRoot.Model.Match.Winner.UserID);

                Await(me, heard, "rematch");
                say("refused " + PlayAgainRefused(me));
                ToClubAfterMatch(me);
                Await(me, heard, "done");
                say("club");
            }
            finally
            {
                UnityEngine.Application.Quit();
                me.Dispose();
            }
        }


        /// <summary>Steps g, shooting on the owner's turns (at the nearest ball), until done().</summary>
        static bool Turns(GameFixture g, Func<bool> done, double seconds)
        {
            return g.RunUntil(() =>
            {
                MatchState? state = MatchTests.MatchFsmState(g);
                if (state == MatchState.PlayerTurnStarted && !PoolRoot.Model.IsShotAnimPlaying) MatchTests.Shoot(g);
                return done() && state != MatchState.PlayerShot;
            }, seconds);
        }

        const string Refused = "PopUps/AfterMatchPopUp/AftermatchScorePopUp2/TextDontWant";

        /// <summary>Play again on the after-match screen; returns the opponent's answer the screen shows once it is refused.</summary>
        static string PlayAgainRefused(GameFixture g)
        {
            Assert.True(g.RunUntil(() => MatchTests.Shown("ButtonPlayAgain") != null, 20), "no rematch button; states: " + Seen(g));
            MatchTests.Shown("ButtonPlayAgain").onClick.Invoke();
            var popup = UnityEngine.Object.FindObjectsOfType<AfterMatchPopUpMediator>().Single();
            g.RunUntil(() => popup.View.BubbleOpponentText.text == Refused, 10);
            Assert.True(AfterMatch(g), "states: " + Seen(g));
            return popup.View.BubbleOpponentText.text;
        }

        /// <summary>Exit on the after-match screen, back to the club.</summary>
        internal static void ToClubAfterMatch(GameFixture g)
        {
            Assert.True(g.RunUntil(() => AfterMatch(g), 30), "no match end; states: " + Seen(g));
            Assert.True(g.RunUntil(() => MatchTests.Shown("ButtonExit") != null, 30), "no exit; states: " + Seen(g));
            MatchTests.Shown("ButtonExit").onClick.Invoke();
            Assert.True(g.RunUntil(() => g.State is ClubStateCtrl, 30), "states: " + Seen(g));
            // The club shows the match's progress, and on a new level the cues it unlocks; both are closed so the club is
            // calm for what comes next.
            Assert.True(g.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BaseMediator>().Any(m => m.GetType().Name == "LevelUpPopUpMediator"), 10), "no progress shown");
            Assert.True(g.RunUntil(ClubJobsTests.ThroughTheProgress, 20), "the progress pop-up stayed");
            string[] unlocked = { "UnlockCuesPopUp", "UnlockItemsPopUp" };
            Assert.True(g.RunUntil(() =>
            {
                foreach (string view in unlocked) MatchTests.Shown("BackButton", view)?.onClick.Invoke();
                return UnityEngine.Object.FindObjectsOfType<BaseMediator>().All(m => m.GetType().Name != "LevelUpPopUpMediator"
                    && !unlocked.Any(view => m.GetType().Name == view + "Mediator"));
            }, 10), "a pop-up stayed");
        }

        /// <summary>Steps g until the other side's next message; it must start with what; returns the rest.</summary>
        static string Await(GameFixture g, BlockingCollection<string> inbox, string what, Isolated other = null, double seconds = 120)
        {
            string got = null;
            bool arrived = g.RunUntil(() => inbox.TryTake(out got) || other != null && !other.IsAlive, seconds);
            if (got == null && other != null && !other.IsAlive) other.Join();
            Assert.True(arrived && got != null, "no '" + what + "' from the other side; states: " + Seen(g));
            Assert.StartsWith(what, got);
            return got.Substring(what.Length).Trim();
        }

        static bool AfterMatch(GameFixture g) { return g.State != null && g.State.GetType().Name == "AfterMatchStateCtrl"; }

        static string Seen(GameFixture g)
        {
            return string.Join(",", g.Seen.Select(t => t.Name)) + "\n" + string.Join("\n", g.Errors.Distinct().Take(20));
        }
    }
}
