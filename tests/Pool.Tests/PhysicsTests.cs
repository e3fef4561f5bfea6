/*
 * Tests the pool physics and its shot AI directly against a PhysicsOwner, with no game running.
 * Each test builds an owner from a set of balls and fires a shot given as an integer direction
 * vector. It then checks the returned ShotData, which holds per-ball frame counts, sampled frames,
 * ordered collision events and the last cue position, or it checks the scene afterwards. The AI
 * tests take a shot the AI computes on the same scene, clamp its force, scale its direction and
 * replay it through Shoot, so the physics confirms the aim.
 */
using System.Linq;
using Assets.Scripts.Pool.Physics;
using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Tables;
using Xunit;
using ShotData = Drarorel.Physics.Framework.ShotData;

namespace Pool.Tests
{
    using Ball = Drarorel.Multiplayer.Simulation.Ball;

    public class PhysicsTests
    {
        /// <summary>
        /// Each call makes a fresh owner, so no test shares a scene or state with another; Init
        /// runs before anything else touches the owner.
        /// </summary>
        private static PhysicsOwner Init(Ball[] balls)
        {
            var owner = new PhysicsOwner();
            owner.Init(balls);
            return owner;
        }

        /// <summary>
        /// Only the direction is set; every other ShotStartData field keeps its default.
        /// </summary>
        private static ShotData Shoot(PhysicsOwner owner, int x, int y)
        {
            return owner.Shoot(new ShotStartData { Direction = new Vector2i(x, y) });
        }

        [Fact]
        public void BreakShot_RunsToRest_WithBallAndCushionContacts()
        {
            var owner = Init(new Table().Balls);

            var shot = Shoot(owner, -9000, 0);

            // The standard rack has 16 balls, one frame count each; the counts summing to the
            // number of frames shows every sampled frame belongs to exactly one ball.
            Assert.Equal(16, shot.frameCounts.Length);
            Assert.Equal(shot.simData.Length, shot.frameCounts.Sum());
            // Ended because every ball stopped, well before the 15 s cap.
            Assert.True(shot.simData.Max(f => f.Ticks) < 15000);
            // A ball counts as stopped if it is pocketed (inactive) or asleep.
            for (int i = 0; i < 16; i++)
            {
                var ball = (DPPEActor)owner.Scene.GetActor(i);
                Assert.True(!ball.IsActive || ball.isSleeping, "ball " + i + " still moves");
            }
            // The cue ball (id 0) fires left into the rack, so the first event must be the cue
            // ball hitting another ball.
            var first = shot.eventData[0];
            Assert.Equal(ShotEventType.BallCollision, first.EventType);
            Assert.Equal(0, first.BallId);
            Assert.Contains(shot.eventData, e => e.EventType == ShotEventType.CushionCollision && e.PairId >= 1 && e.PairId <= 6);
            Assert.Contains(shot.eventData, e => e.EventType == ShotEventType.BallCollision && e.BallId != 0 && e.PairId != 0);
            // The cue position reported with the shot must match where the owner now holds the cue
            // ball.
            Assert.Equal(owner.GetCurrentBallsPositions()[0].X, shot.lastCueBallPos.X);
        }

        [Fact]
        public void CutShot_PocketsBall_AtTheAimedPocket()
        {
            // The object ball is cut at about 40 degrees into the top right corner pocket (index 5).
            var owner = Init(new[]
            {
                new Ball(0, new Vector2i(2000, 2172), BallTypes.Cue),
                new Ball(1, new Vector2i(6000, 2500), BallTypes.Solid)
            });

            // A shot straight along +x with strength 3000 sends the cue ball into ball 1
            // off-centre, which produces the cut.
            var shot = Shoot(owner, 3000, 0);

            Assert.Equal(ShotEventType.BallCollision, shot.eventData[0].EventType);
            var pocket = shot.eventData.Single(e => e.EventType == ShotEventType.PocketCollision);
            Assert.Equal(1, pocket.BallId);
            Assert.Equal(5, pocket.PairId);
            var state = owner.GetCurrentPhysicsState();
            Assert.True(state.BallStates[1].Pocketed);
            Assert.False(state.BallStates[0].Pocketed);
        }

        [Fact]
        public void SameShot_GivesSameResult()
        {
            // Both owners start from the same rack, so any difference in frames or events would
            // come from the simulation itself; exact equality of ticks, positions and velocities
            // requires it to be deterministic.
            var rack = new Table().Balls;
            var owner1 = Init(rack);
            var owner2 = Init(rack);

            var a = Shoot(owner1, -6000, 350);
            var b = Shoot(owner2, -6000, 350);

            Assert.Equal(a.frameCounts, b.frameCounts);
            Assert.Equal(a.eventData.Select(e => (e.EventType, e.BallId, e.PairId, e.Ticks, e.Velocity.X, e.Velocity.Y)),
                         b.eventData.Select(e => (e.EventType, e.BallId, e.PairId, e.Ticks, e.Velocity.X, e.Velocity.Y)));
            Assert.Equal(a.simData.Select(f => (f.Ticks, f.Transform.Position.X, f.Transform.Position.Y)),
                         b.simData.Select(f => (f.Ticks, f.Transform.Position.X, f.Transform.Position.Y)));
        }

        [Fact]
        public void AI_ChoosesAShotThatFirstHitsItsOwnGroup()
        {
            // Only the cue ball, solid 3 and stripe 12 are left; the AI plays the solids.
            var match = new Drarorel.Multiplayer.Matches.Match(Drarorel.Multiplayer.Game.GameType.EightBall, "ai");
            // The AI and BallUtil read the match through the global model, so it is set before any
            // ball is moved or the AI is created.
            Assets.Scripts.Pool.Pool.Model = new ModelLocator { Match = match };
            for (int i = 1; i < match.Balls.Length; i++)
            {
                // The loop starts at 1, so the cue ball is never pocketed; every object ball other
                // than 3 and 12 is.
                if (i != 3 && i != 12) match.Balls[i].Pocket(0);
            }
            match.Balls[0].Set(3000, 0);
            match.Balls[3].Set(-3000, 1800);
            match.Balls[12].Set(500, -2000);
            var owner = Init(match.Balls);
            var ai = new Drarorel.DPPE.ai.AIPlayer();
            ai.Init(owner.Scene, 1f, 0.5f, null, false);

            var shots = ai.GetFilteredShots(BallUtil.GetBallsByType(BallTypes.Solid), 0, null, GamePhase.Default);

            Assert.NotEmpty(shots);
            // Force is clamped to 1000..9000 and the direction is scaled by force/1000 with
            // integer division; for example, X = 707 at force 4000 gives 707 * 4000 / 1000 = 2828.
            int force = System.Math.Max(1000, System.Math.Min(shots[0].Force, 9000));
            var result = Shoot(owner, shots[0].Direction.X * force / 1000, shots[0].Direction.Y * force / 1000);
            var firstHit = result.eventData.First(e => e.EventType == ShotEventType.BallCollision);
            Assert.Equal(0, firstHit.BallId);
            // The AI plays solids, so its shot must reach ball 3 before it touches stripe 12.
            Assert.Equal(3, firstHit.PairId);
        }

        [Fact]
        public void MirrorOffTheSideCushions_LiesAcrossTheLineTheBallCentreMeets()
        {
            var owner = Init(new[] { new Ball(0, new Vector2i(-1000, 500), BallTypes.Cue) });
            var cue = (DPPEActor)owner.Scene.GetActor(0);
            var at = new Drarorel.DPPE.math.Vector2Int(-1000, 500);

            // Mirroring reflects the point across the line the ball centre meets; for the left
            // cushion that line is x = -7257, so -1000 maps to 2 * (-7257) + 1000 = -13514.
            var left = Drarorel.DPPE.ai.AIHelper.GetMirroredBallPosition(owner.Scene, cue, at, Drarorel.DPPE.ai.CushionPosition.Left);
            var right = Drarorel.DPPE.ai.AIHelper.GetMirroredBallPosition(owner.Scene, cue, at, Drarorel.DPPE.ai.CushionPosition.Right);

            // The side cushions lie on x = -7507 and x = 7507; a ball's centre meets them one radius (250) inside.
            Assert.Equal((2 * (-7507 + 250) + 1000, 500), (left.X, left.Y));
            Assert.Equal((2 * (7507 - 250) + 1000, 500), (right.X, right.Y));
        }

        [Fact]
        public void BankShot_OffTheLeftCushion_PotsTheBallInARightCornerPocket()
        {
            var owner = Init(new[]
            {
                new Ball(0, new Vector2i(-2000, -600), BallTypes.Cue),
                new Ball(1, new Vector2i(-5000, -1000), BallTypes.Solid)
            });
            var pocket = new AIPocket { Position = new Drarorel.DPPE.math.Vector2Int(7200, -3500), Type = AIPocket.PocketType.Corner90 };

            var shots = new Drarorel.DPPE.ai.BankShotAICalculator().ComputeShot(owner.Scene,
                new System.Collections.Generic.List<DPPEActor> { (DPPEActor)owner.Scene.GetActor(1) },
                new System.Collections.Generic.List<AIPocket> { pocket },
                (DPPEActor)owner.Scene.GetActor(0));

            // With one target ball and one pocket, the calculator must return exactly one bank
            // shot.
            var shot = Assert.Single(shots);
            int force = System.Math.Max(1000, System.Math.Min(shot.Force, 9000));
            // The same clamping and scaling as in the AI test turn the calculator's direction and
            // force into a shot vector.
            var result = Shoot(owner, shot.Direction.X * force / 1000, shot.Direction.Y * force / 1000);
            // Ball 1 comes off the left cushion (group 6) into the bottom right pocket (trigger 0).
            Assert.Equal(new[] { (ShotEventType.CushionCollision, 6), (ShotEventType.PocketCollision, 0) },
                         result.eventData.Where(e => e.BallId == 1).Select(e => (e.EventType, (int)e.PairId)));
        }
    }
}
