using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.AI;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;
using Sim = Drarorel.Multiplayer.Simulation;

namespace Pool.Tests
{
    /// <summary>
    /// A match against the bot in the running program against the game-server stand-in: from the club's
    /// table through the stage selection, the lobby and the room, turns of the player (the touch on the cue ball) and
    /// of the bot (the game's own AI), the server's shot results, the give-up button, the after-match screen, the club.
    /// </summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class MatchTests
    {
        readonly GameFixture game;

        public MatchTests(GameFixture game) { this.game = game; }

        [Fact]
        public void BotMatch_FromTheClubThroughBothSidesShotsToTheGiveUpAndBack()
        {
            game.ToClub();
            long coins = PoolRoot.Model.Owner.Coins, xp = PoolRoot.Model.Owner.Experience;

            Play(game);

            // Nobody else waits on the stage, so the lobby gives a bot; the pre-match ends in the match.
            Assert.True(game.RunUntil(() => game.State is MatchStateCtrl, 60), "no match started; states: " + Seen());
            Assert.Contains("PreMatchStateCtrl", Seen());
            Assert.True(Drarorel.Multiplayer.Users.AIPlayer.IsAI(PoolRoot.Model.Opponent.UserID));
            long owner = PoolRoot.Model.Owner.UserID, bot = PoolRoot.Model.Opponent.UserID;
            var fee = PoolRoot.Model.Match.GetStage().EntryFee;
            Assert.Equal(Drarorel.Multiplayer.CurrencyType.Coins, fee.Currency);
            Assert.True(fee.Amount > 0);

            // Every shot goes to the server, which judges it and answers with its result; the player's shot moves the cue
            // ball.
            var judged = new List<long>();
            bool moved = false;
            Action<ShotResultEvent> listener = e => { judged.Add(e.Data.PlayerID); moved |= e.Data.PlayerID == owner && Moved(e); };
            PoolRoot.Observer.AddListener(listener);
            try
            {
                Assert.True(game.RunUntil(() =>
                {
                    // The player aims once the camera's move to the turn (a second) is over.
                    if (MatchFsmState(game) == MatchState.PlayerTurnStarted && !PoolRoot.Model.IsShotAnimPlaying) { game.RunUntil(() => false, 1); Shoot(game); }
                    return judged.Contains(owner) && judged.Contains(bot) && MatchFsmState(game) != MatchState.PlayerShot;
                }, 150), "judged shots: " + string.Join(",", judged));
            }
            finally { PoolRoot.Observer.RemoveListener(listener); }
            Assert.True(moved, "the player's shot left the cue ball where it stood");

            // The server's XP for the match (event 101 after MatchEnd) reaches the owner's model in the club after it.
            Assets.Scripts.Pool.Events.AfterMatch.PlayerProgressedEvent progressed = null;
            Action<Assets.Scripts.Pool.Events.AfterMatch.PlayerProgressedEvent> onProgress = e => progressed = e;
            PoolRoot.Observer.AddListener(onProgress);

            // The give-up button in the match menu, confirmed in its dialog, ends the match for the bot.
            GiveUp(game);
            Assert.True(game.RunUntil(() => game.State != null && game.State.GetType().Name == "AfterMatchStateCtrl", 30), "states: " + Seen());
            Assert.Equal(bot, PoolRoot.Model.Match.Winner.UserID);
            long score = PoolRoot.Model.Match.GetOwner().Score;

            // The entry fee has left the owner's coins, and the after-match screen shows the lost fee.
            Assert.Equal(coins - fee.Amount, PoolRoot.Model.Owner.Coins);
            var popup = UnityEngine.Object.FindObjectsOfType<AfterMatchPopUpMediator>().Single();
            Assert.Equal(fee.Amount.ToString(), popup.View.TextMoney.text.Replace(" ", ""));
            Assert.True(popup.View.LoseGroup.activeSelf);
            // The club's avatars show the match's end: the losing owner complains, the winning bot applauds.
            var club = UnityEngine.Object.FindObjectOfType<ClubMediator>();
            var anim = typeof(AvatarView).GetField("anim", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Func<AvatarView, string, bool> shows = (avatar, emotion) => avatar != null && anim.GetValue(avatar) is Animator a && a.GetBool(emotion);
            Assert.True(game.RunUntil(() => shows(club.OwnerAvatar, "Complain") && shows(club.OpponentAvatar, "Applause"), 10), "the avatars' emotions don't fit the loss");
            Assert.False(shows(club.OwnerAvatar, "Applause") || shows(club.OpponentAvatar, "Complain"));

            // Exit, once the result has been shown, goes back to the club.
            Assert.True(game.RunUntil(() => Shown("ButtonExit") != null, 20));
            Shown("ButtonExit").onClick.Invoke();
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 30), "states: " + Seen());
            try { Assert.True(game.RunUntil(() => progressed != null, 20), "no XP reached the club"); }
            finally { PoolRoot.Observer.RemoveListener(onProgress); }
            Assert.Equal(xp, progressed.OldXp);
            Assert.True(progressed.NewXp > xp + score, progressed.OldXp + " -> " + progressed.NewXp + ", match score " + score);
            Assert.Equal(progressed.NewXp, PoolRoot.Model.Owner.Experience);
            Assert.Equal(progressed.NewLevel, PoolRoot.Model.Owner.Level);

            // The club shows that progress in its pop-up, which the player closes.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Assets.Scripts.Pool.View.PopUps.LevelUpPopUp.LevelUpPopUpMediator>() != null, 10), "no progress shown");
            Assert.True(game.RunUntil(ClubJobsTests.ThroughTheProgress, 20), "the progress pop-up stayed");
        }

        [Fact]
        public void BallInHand_AfterTheOpponentsFoul_IsDraggedByACushionAndTheShotAwayFromItGoesOut()
        {
            game.ToClub();
            Drarorel.Multiplayer.Game.Stage stage = Play(game);
            // A player of the server's own protocol meets the program on its stage and, on each of its turns, hits nothing.
            bool inMatch = false, over = false, moved = false;
            Task opponent = Task.Run(() =>
            {
                using var c = new GameServerTests.Client(game.Port);
                long me = (long)c.Login()["user"]["userID"];
                string room = c.JoinRoom(stage.Settings.Lobby, stage.ID, "raw");
                c.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0);
                Action<int, string> send = (type, data) => c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":" + type + ",\"from\":" + me + ",\"data\":" + data + "}", "[]");
                send(20, "{}");
                while (!Volatile.Read(ref over))
                    foreach (JsonNode m in c.Events().Where(e => (int)e["type"] == 60).Select(e => e["data"]).Where(m => (int)m["type"] == 25 && (long)m["data"]["u"] == me))
                    {
                        while (!Volatile.Read(ref inMatch)) Thread.Sleep(100);
                        send(24, "{\"name\":\"\",\"value\":" + (int)m["data"]["id"] + "}");
                        send(31, "{\"eventData\":[]}");
                    }
            });
            ShotResultEvent foul = null, shot = null;
            Action<ShotResultEvent> listener = e => { if (e.Data.PlayerID != PoolRoot.Model.Owner.UserID) foul = e; else { shot = e; moved = Moved(e); } };
            PoolRoot.Observer.AddListener(listener);
            try
            {
                Assert.True(game.RunUntil(() => game.State is MatchStateCtrl || opponent.IsFaulted, 60), "no match started; states: " + Seen());
                Volatile.Write(ref inMatch, true);
                // The player shoots its own turns (a break) until the opponent's foul gives it the ball in hand.
                GameObject cue = null, finger = null;
                Assert.True(game.RunUntil(() =>
                {
                    if (MatchFsmState(game) != MatchState.PlayerTurnStarted || PoolRoot.Model.IsShotAnimPlaying || opponent.IsFaulted) return opponent.IsFaulted;
                    cue = BallUtil.BallTransforms[0].gameObject;
                    finger = cue.transform.Find("ZeroRotation").Find("BallPlaceFinger").gameObject;
                    if (foul == null) Shoot(game);
                    return foul != null && finger.activeInHierarchy;
                }, 120), "no ball in hand after a foul of the opponent; states: " + Seen());
                if (opponent.IsFaulted) opponent.GetAwaiter().GetResult();
                Assert.Equal(Drarorel.Multiplayer.Rules.ShotResultState.Foul, foul.Data.State);

                // Once the camera's move to the turn (a second) is over, the finger drags the ball to the spot by a long
                // cushion farthest from the other balls; the ball stays there, on the cloth.
                game.RunUntil(() => false, 1);
                Transform table = cue.transform.parent;
                var others = BallUtil.BallTransforms.Skip(1).Where(b => b.gameObject.activeInHierarchy).ToList();
                Vector3 spot = Enumerable.Range(0, 10).Select(i => new Vector3(-6 + 3 * (i % 5), 0.25f, i < 5 ? -3.3f : 3.3f))
                    .OrderByDescending(p => others.Min(b => (b.localPosition - p).magnitude)).First();
                Vector3 from = ScreenOf(finger.transform.position), to = ScreenOf(finger.transform.position + table.TransformPoint(spot) - cue.transform.position);
                for (int k = 0; k <= 10; k++)
                {
                    Engine.SetMouse(Vector3.Lerp(from, to, k / 10f), true);
                    game.RunUntil(() => false, 0.1);
                }
                Engine.SetMouse(to, false);
                game.RunUntil(() => false, 1);
                Vector3 placed = cue.transform.localPosition;
                Assert.True((placed - spot).magnitude < 0.1f, "the ball in hand went to " + placed + ", not " + spot);

                // The shot from there away from the cushion (its drag ends past the cloth) goes out: the server judges it and
                // the cue ball has moved.
                shot = null;
                Assert.True(game.RunUntil(() =>
                {
                    if (shot == null && MatchFsmState(game) == MatchState.PlayerTurnStarted && !PoolRoot.Model.IsShotAnimPlaying) Shoot(game, new Vector3(0, 0, -spot.z));
                    return shot != null;
                }, 30), "the shot after the ball in hand did not go out; states: " + Seen());
                Assert.True(moved, "the shot left the cue ball where it was put");
            }
            finally
            {
                PoolRoot.Observer.RemoveListener(listener);
                Volatile.Write(ref over, true);
            }
            GiveUp(game);
            PvpTests.ToClubAfterMatch(game);
        }

        /// <summary>Whether the shot's result has the cue ball away from where the match (not yet updated) had it.</summary>
        static bool Moved(ShotResultEvent e)
        {
            Drarorel.Multiplayer.Maths.Vector2i before = PoolRoot.Model.Match.Balls[0].Position, after = e.Data.FinalPositions[0];
            return after.X != before.X || after.Y != before.Y;
        }

        string Seen() { return string.Join(",", game.Seen.Select(t => t.Name)); }

        internal static MatchState? MatchFsmState(GameFixture game)
        {
            object state = game.State;
            var field = state == null ? null : state.GetType().BaseType.GetField("matchFsm", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return field == null ? (MatchState?)null : ((MatchFsm)field.GetValue(state)).State;
        }

        /// <summary>A shown, usable button of that name (in a view of that name, if given).</summary>
        internal static UnityEngine.UI.Button Shown(string name, string view = null)
        {
            return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().FirstOrDefault(b => b.name == name && b.gameObject.activeInHierarchy && b.interactable
                && (view == null || Within(b.transform, view)));
        }

        static bool Within(Transform t, string view)
        {
            for (; t != null; t = t.parent) if (t.name.StartsWith(view)) return true;
            return false;
        }

        internal static Vector3 ScreenOf(Vector3 world)
        {
            Vector3 v = Camera.main.WorldToViewportPoint(world);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
        }

        /// <summary>From the club: a tap on the table (again after a second while the club is still settling), the first stage
        /// in the stage selection (the cheapest, unlocked for every player, whichever the player chose last), then Play.</summary>
        internal static Drarorel.Multiplayer.Game.Stage Play(GameFixture g)
        {
            Assert.True(g.RunUntil(() =>
            {
                var table = UnityEngine.Object.FindObjectsOfType<TableTrigger>().SingleOrDefault();
                if (table != null) TriggerManagerTap(g, table.transform.position);
                return g.RunUntil(() => Shown("BackButton", "StageSelectionMediator") != null, 1);
            }, 20), "the table tap opened no stage selection");
            Assert.True(g.RunUntil(() =>
            {
                if (StageSelectionMediator.SelectedStageIndex > 0) Shown("PreviousButton", "StageSelectionMediator")?.onClick.Invoke();
                return StageSelectionMediator.SelectedStageIndex == 0 && Shown("PlayButton", "StageSelectionMediator") != null;
            }, 15), "the first stage was not chosen");
            var stage = UnityEngine.Object.FindObjectOfType<StageSelectionMediator>().SelectedStage;
            Shown("PlayButton", "StageSelectionMediator").onClick.Invoke();
            return stage;
        }

        /// <summary>The give-up button in the match menu, confirmed in its dialog.</summary>
        internal static void GiveUp(GameFixture g)
        {
            Shown("ButtonMenu").onClick.Invoke();
            Assert.True(g.RunUntil(() => Shown("ButtonGiveUp") != null, 5), "no give-up button");
            Shown("ButtonGiveUp").onClick.Invoke();
            Assert.True(g.RunUntil(() => Shown("b2b1") != null, 5), "no give-up dialog in " + g.State);
            Shown("b2b1").onClick.Invoke();
        }

        /// <summary>A quick tap (press and release) at a point of the scene.</summary>
        internal static void TriggerManagerTap(GameFixture game, Vector3 world)
        {
            Vector3 at = ScreenOf(world);
            Engine.SetMouse(at, true);
            game.RunUntil(() => false, 0.05);
            Engine.SetMouse(at, false);
            game.RunUntil(() => false, 0.1);
        }

        /// <summary>
        /// The player's shot as AimShooterOwner takes it: a press on the cue ball (behind its centre), a drag back away from the
        /// nearest ball on the table (or against the aim given; the drag's length sets the power), and a release after more than
        /// half a second.
        /// </summary>
        internal static void Shoot(GameFixture game, Vector3? aim = null, float drag = 2.4f)
        {
            List<GameObject> balls = BallUtil.GetAllBalls();
            // On the cloth, at the top of the balls' parent.
            Vector3 cue = balls[0].transform.position;
            cue.y = balls[0].transform.parent.position.y;
            GameObject target = balls.Skip(1)
                .Where(b => PoolRoot.Model.Match.Balls[b.GetComponent<Ball>().BallNum].State == Drarorel.Multiplayer.Simulation.BallState.Live)
                // The black last: potting it early ends the match, which the tests that shoot don't want.
                .OrderBy(b => b.GetComponent<Ball>().BallNum == 8).ThenBy(b => (b.transform.position - cue).sqrMagnitude).First();
            Vector3 dir = aim ?? target.transform.position - cue;
            dir.y = 0;
            dir.Normalize();
            // As a player's finger lands, the press is a little behind the ball's centre: the aim starts along the drag.
            Vector3 from = ScreenOf(cue - dir * 0.1f), to = ScreenOf(cue - dir * drag);
            Engine.SetMouse(from, true);
            game.RunUntil(() => false, 0.1);
            for (int k = 1; k <= 10; k++)
            {
                Engine.SetMouse(Vector3.Lerp(from, to, k / 10f), true);
                game.RunUntil(() => false, 0.07);
            }
            Engine.SetMouse(to, false);
            game.RunUntil(() => false, 0.2);
        }

        [Fact]
        public void SkillShot_OnTheFirstStage_ShowsItsXpNotificationAndTheMatchStillEnds()
        {
            game.ToClub();
            int errors = game.Errors.Count;
            Assert.Equal(1, Play(game).ID);
            Assert.True(game.RunUntil(() => MatchFsmState(game) == MatchState.PlayerTurnStarted && !PoolRoot.Model.IsShotAnimPlaying, 120), "states: " + Seen());

            // The owner's shot, sent by the game's room manager: the cue ball hits a ball of the owner's, which drops (the
            // server judges it a Pocket skill shot); its result opens the XP notification along the stage's star levels.
            var owner = PoolRoot.Model.Match.GetOwner();
            var ball = PoolRoot.Model.Match.Balls.First(b => b.State == Sim.BallState.Live && b.Type > Sim.BallTypes.Cue && b.Type < Sim.BallTypes.Black
                && (owner.BallType == Sim.BallTypes.None || b.Type == owner.BallType));
            PoolRoot.Service.Platform.Context.RoomManager.SendShot(new Drarorel.Multiplayer.Rooms.Messages.ShotData { EventData = new[] {
                new Sim.EventData { EventType = Sim.ShotEventType.BallCollision, Ticks = 1, PairId = (byte)ball.ID },
                new Sim.EventData { EventType = Sim.ShotEventType.BallPocketed, Ticks = 2, BallId = (byte)ball.ID } } });
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MatchXPNotificationMediator>() != null, 20), "no XP notification");
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MatchXPNotificationMediator>() == null, 20),
                "the XP notification stayed; errors: " + string.Join(" | ", game.Errors.Skip(errors).Distinct()));
            Assert.DoesNotContain(game.Errors.Skip(errors), e => e.Contains("initializing UI"));

            // With the notification over, the give-up ends the match; the after-match screen shows the stars the server gave.
            GiveUp(game);
            Assert.True(game.RunUntil(() => game.State != null && game.State.GetType().Name == "AfterMatchStateCtrl", 30), "states: " + Seen());
            var popup = UnityEngine.Object.FindObjectsOfType<AfterMatchPopUpMediator>().Single();
            Assert.Equal(PoolRoot.Model.Match.GetOwner().Stars, popup.View.Stars.Count(s => s.activeSelf));
            PvpTests.ToClubAfterMatch(game);
        }
    }

    /// <summary>The match's own branches, through the game's processors.</summary>
    public class MatchBranchTests
    {
        static object Make(string type, params object[] args)
        {
            return Activator.CreateInstance(typeof(MatchFsm).Assembly.GetType(type, true), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, args, null);
        }

        [Fact]
        public void BallInHand_AfterAFoul_WaitsForTheConfirmedTurnOfThePlayer()
        {
            // A foul's place-ball request waits while the next turn is only started, and is taken once the owner's turn
            // is confirmed (PlayerTurnStarted), so the player gets the cue ball in hand.
            var fsm = new MatchFsm();
            var processor = (Assets.Scripts.Pool.Controller.ServerEventInterpret.AbstractControllerEventProcessor)Make(
                "Assets.Scripts.Pool.Controller.ServerEventProcessors.Match.PlaceBallRequestEventProcessor", fsm, new SyncController(null));
            var request = (Assets.Scripts.Common.Events.AbstractControllerEvent)Make("Assets.Scripts.Pool.Events.Match.PlaceBallRequestCtrlEvent");

            fsm.ChangeState(MatchState.TurnStartInited, MatchImpulse.TurnStartEvent);
            Assert.True(processor.IsProcessingPostponed(request));
            fsm.ChangeState(MatchState.PlayerTurnStarted, MatchImpulse.TurnStartConfirmEvent);
            Assert.False(processor.IsProcessingPostponed(request));
        }
    }
}
