using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Drarorel.DPPE.ai;
using Drarorel.DPPE.math;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace Pool.Tests
{
    /// <summary>
    /// The tutorial: its local rule (pot a coloured ball without touching the 8), judged by the game's own
    /// TutorialShotRequestEventProcessor on the real DPPE physics, in the running program.
    /// </summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class TutorialTests
    {
        const string Processors = "Assets.Scripts.Pool.Controller.ServerEventProcessors.Tutorial.";
        readonly GameFixture game;

        public TutorialTests(GameFixture game) { this.game = game; }

        [Fact]
        public void Tutorial_ANewGuestFailsOnceRetriesPassesBothStepsAndEndsInTheClubAsGuest()
        {
            game.ToClub();   // a new guest: the tutorial through TutorialDriver

            Assert.Equal(new[] { "step 1 failed", "try again", "step 1 passed", "step 2 passed", "guest" }, TutorialDriver.Log);
            Assert.Contains(typeof(TutorialStateCtrl), game.Seen);
            Assert.Contains("TutorialEndStateCtrl", game.Seen.Select(t => t.Name));
            Assert.True(Drarorel.Context.ContextContainer.LocalSettings.GetBoolean("game", "wonTutorial", false), "the tutorial is not marked complete");
        }

        [Fact]
        public void LocalRule_PottingTheColouredBallOfStepOne_PassesTheStep()
        {
            Judged shot = Shoot(() => Along(TutorialDriver.Pot(3), 5000));

            Assert.True(shot.Passed, "the shot that pots ball 3 was not passed");
            Assert.Equal(TutorialState.ShotPlayback, shot.Fsm.State);
            Assert.Equal(BallState.Pocketed, PoolRoot.Model.Match.Balls[3].State);

            // The pass waits for ball 3 to drop in the view before it stops the playback.
            PoolRoot.Observer.FireEvent(new BallPocketedEvent(3));
            Assert.True(game.RunUntil(() => shot.Stopped, 5), "the pass did not stop the playback");
            shot.Unlisten();
            PoolRoot.Model.Match = shot.Saved;
        }

        [Fact]
        public void LocalRule_AShotThatPotsNothing_FailsTheStep()
        {
            Judged shot = Shoot(() => new Vector2i(0, 3000));

            Assert.True(game.RunUntil(() => shot.Stopped, 10), "the failed shot's playback was never stopped");
            Assert.False(shot.Passed);
            Assert.Equal(BallState.Live, PoolRoot.Model.Match.Balls[3].State);
            shot.Unlisten();
            PoolRoot.Model.Match = shot.Saved;
        }

        sealed class Judged
        {
            public TutorialFsm Fsm = new TutorialFsm(TutorialState.ExplainingShot);
            public Drarorel.Multiplayer.Matches.Match Saved;
            public bool Played, Passed, Stopped;
            public Action Unlisten;
        }

        /// <summary>
        /// Step one's table (the tutorial's own match, set up by ResetTutorialStepEventProcessor), then one shot in the
        /// given physics direction (its length is the power, 1000..9000) through TutorialShotRequestEventProcessor.
        /// </summary>
        Judged Shoot(Func<Vector2i> direction)
        {
            game.WaitForStart();
            var shot = new Judged { Saved = PoolRoot.Model.Match };
            new TutorialStateCtrl();
            Type reset = Game("Assets.Scripts.Pool.Events.Tutorial.ResetTutorialStepCtrlEvent");
            Call("ResetTutorialStepEventProcessor", null, Activator.CreateInstance(reset, Enum.ToObject(reset.GetNestedType("TutorialStep"), 0)));

            Action<PlayShotEvent> played = e => shot.Played = true;
            Action<StopPlaybackEvent> stopped = e => shot.Stopped = true;
            PoolRoot.Observer.AddListener(played);
            PoolRoot.Observer.AddListener(stopped);
            try
            {
                // The physics runs on a worker; the rule is judged on the main thread right after PlayShotEvent.
                Call("TutorialShotRequestEventProcessor", new object[] { shot.Fsm, (Action)(() => shot.Passed = true) },
                    new SendShotRequestCtrlEvent(new ShotStartData { Direction = direction() }));
                Assert.True(game.RunUntil(() => shot.Played, 10), "the tutorial's shot was never played");
            }
            finally { PoolRoot.Observer.RemoveListener(played); }
            shot.Unlisten = () => PoolRoot.Observer.RemoveListener(stopped);
            return shot;
        }

        static Vector2i Along(Vector2 direction, int power)
        {
            direction = direction.normalized * power;
            return new Vector2i((int)direction.x, (int)direction.y);
        }

        /// <summary>One of the game's internal classes.</summary>
        static Type Game(string name) { return typeof(TutorialStateCtrl).Assembly.GetType(name, true); }

        /// <summary>Runs one of the tutorial's event processors (internal classes of the game) on an event.</summary>
        static void Call(string processor, object[] args, object e)
        {
            Type type = Game(Processors + processor);
            object p = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            type.GetMethod("ProcessEvent", new[] { e.GetType() }).Invoke(p, new[] { e });
        }
    }

    /// <summary>
    /// The new player's hand in the tutorial, the way the game takes it: a tap in the scene (TriggerManager's
    /// ClickTrigger), a shot dragged back from the cue ball and let go (AimShooterOwner), the views' buttons. Passes
    /// the tutorial from its start to the club: the first shot misses on purpose, then try again, pot the coloured
    /// ball of each step, and go on as a guest; a step whose shot still fails is skipped, so the club is reached.
    /// </summary>
    public static class TutorialDriver
    {
        /// <summary>What the last run through the tutorial did, in order (e.g. "step 1 failed", "try again").</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Through the tutorial to its end, whose endButton (the guest's, or Facebook's "FBButton") it taps.</summary>
        public static void ToClub(GameFixture game, string endButton = "GuestButton")
        {
            Log.Clear();
            Frames(game, 1.5);   // the intro camera moves, then the scene takes taps
            Tap(game);
            Assert.True(game.RunUntil(() => Fsm(game) != null && Fsm(game).State == TutorialState.ExplainingShot, 15), "the tap did not start the tutorial");
            Frames(game, 1);   // the screen comes in and step 1's table is set

            Shoot(game, Away(), 1.6f);
            Assert.True(game.RunUntil(() => Fsm(game).State == TutorialState.ShotSkip, 20), "the missed shot did not fail step 1: " + Describe(game));
            Log.Add("step 1 failed");
            Click(game, "TryAgainButton");
            Assert.True(game.RunUntil(() => Fsm(game).State == TutorialState.ExplainingShot, 5), "try again did not reset step 1");
            Log.Add("try again");

            foreach (int step in new[] { 1, 2 })
            {
                TutorialState explaining = step == 1 ? TutorialState.ExplainingShot : TutorialState.ExplainingShot2;
                TutorialState skip = step == 1 ? TutorialState.ShotSkip : TutorialState.Shot2Skip;
                Assert.True(game.RunUntil(() => Fsm(game).State == explaining, 20), "step " + step + " did not start");
                Frames(game, 0.5);
                Shoot(game, Pot(step == 1 ? 3 : 1), 2.6f);
                Assert.True(game.RunUntil(() => Fsm(game) == null || Fsm(game).State != explaining
                    && Fsm(game).State != (step == 1 ? TutorialState.ShotPlayback : TutorialState.Shot2Playback), 30), "step " + step + " was not judged: " + Describe(game));
                if (Fsm(game) != null && Fsm(game).State == skip)
                {
                    Log.Add("step " + step + " failed, skipped");
                    Click(game, "SkipButton");
                }
                else Log.Add("step " + step + " passed");
            }

            Assert.True(game.RunUntil(() => game.State != null && game.State.GetType().Name == "TutorialEndStateCtrl", 10), "the tutorial did not end");
            Frames(game, 4.6);   // the end's buttons wait for its animation
            Click(game, endButton);
            Log.Add(endButton == "GuestButton" ? "guest" : endButton);
        }

        static TutorialFsm Fsm(GameFixture game)
        {
            var ctrl = game.State as TutorialStateCtrl;
            return ctrl == null ? null : (TutorialFsm)typeof(TutorialStateCtrl).GetField("tutorialFsm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ctrl);
        }

        static string Describe(GameFixture game)
        {
            return (Fsm(game) == null ? game.State?.GetType().Name : Fsm(game).State.ToString()) + ", shot playing " + PoolRoot.Model.IsShotAnimPlaying;
        }

        static void Frames(GameFixture game, double seconds) { game.RunUntil(() => false, seconds); }

        static Vector3 OnScreen(Vector3 world)
        {
            Camera cam = Camera.main;
            Vector3 v = cam.WorldToViewportPoint(world);
            return new Vector3(v.x * cam.pixelWidth, v.y * cam.pixelHeight, 0f);
        }

        static void Tap(GameFixture game)
        {
            Vector3 at = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Engine.SetMouse(at, true);
            Frames(game, 0.1);
            Engine.SetMouse(at, false);
            Frames(game, 0.1);
        }

        /// <summary>Physics direction from the cue ball to where it must hit ball n to send it into its nearest pocket.</summary>
        internal static Vector2 Pot(int n)
        {
            Vector2Int ball = new Vector2Int(PoolRoot.Model.Match.Balls[n].Position);
            Vector2Int contact = AIHelper.GetBallHitPositionToPocket(ball, AIHelper.ClosestPockets(ball)[0].Position);
            Vector2i cue = PoolRoot.Model.Match.Balls[0].Position;
            return new Vector2(contact.X - cue.X, contact.Y - cue.Y);
        }

        /// <summary>Straight away from ball 3, so the shot pots nothing.</summary>
        static Vector2 Away() { Vector2 p = Pot(3); return new Vector2(-p.x, -p.y); }

        /// <summary>
        /// Presses on the cue ball a little behind its centre (as a finger lands), drags back over the floor
        /// <paramref name="pull"/> units against the shot's direction (physics x/y are the table's x/z), holds there, and lets go.
        /// </summary>
        static void Shoot(GameFixture game, Vector2 direction, float pull)
        {
            Transform table = GameObject.Find("Balls").transform;
            Vector3 cue = BallUtil.BallTransforms[0].position;
            RaycastHit floor;
            Assert.True(Physics.Raycast(new Ray(cue + Vector3.up, Vector3.down), out floor, 100f, 1 << LayerMask.NameToLayer("Floor")), "no floor under the cue ball");
            Vector3 back = -table.TransformDirection(new Vector3(direction.x, 0f, direction.y)).normalized;
            Vector3 from = new Vector3(cue.x, floor.point.y, cue.z);
            Engine.SetMouse(OnScreen(from + back * 0.1f), true);
            Frames(game, 0.1);
            for (int i = 1; i <= 20; i++)
            {
                Engine.SetMouse(OnScreen(from + back * (pull * i / 20f)), true);
                Frames(game, 0.03);
            }
            Frames(game, 0.4);
            Engine.SetMouse(OnScreen(from + back * pull), false);
            Frames(game, 0.1);
        }

        /// <summary>Clicks the live button of this name once it takes clicks.</summary>
        static void Click(GameFixture game, string name)
        {
            Func<Button[]> buttons = () => Array.FindAll(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.name == name && b.interactable);
            Assert.True(game.RunUntil(() => buttons().Length > 0, 10), "no " + name);
            foreach (Button b in buttons()) b.onClick.Invoke();
        }
    }
}
