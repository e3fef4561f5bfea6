using System.Linq;
using System;
using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Tables;
using Drarorel.Physics.DPPE;
using Drarorel.Physics.Framework.World;
using Xunit;
using ShotData = Drarorel.Physics.Framework.ShotData;

namespace Pool.Tests
{
    public class PhysicsTests
    {
        private const int Fps = 50;

        private static DPPEWorld CreateWorld(Vector2i[] balls, out DPPEScene scene)
        {
            var world = (DPPEWorld)Drarorel.Physics.Client.Physics.CreateWorld(new WorldSettings(), new DPPEPhysicsSettings());
            var transforms = balls.Select(p => new Transformation2D(p, new Quaternion(0, 0, 0, 1))).ToArray();
            scene = (DPPEScene)Drarorel.Physics.Client.Physics.CreateScene(world, transforms, true);
            return world;
        }

        private static ShotData Shoot(DPPEWorld world, DPPEScene scene, Vector2i direction)
        {
            return (ShotData)world.RunSimulation(scene.ID, Fps, new ShotStartData { Direction = direction });
        }

        private static Vector2i[] Rack()
        {
            return new Table().Balls.Select(b => new Vector2i(b.Position.X, b.Position.Y)).ToArray();
        }

        [Fact]
        public void BreakShot_RunsToRest_WithBallAndCushionContacts()
        {
            DPPEScene scene;
            var world = CreateWorld(Rack(), out scene);

            var shot = Shoot(world, scene, new Vector2i(-9000, 0));

            Assert.Equal(scene.Actors, shot.frameCounts.Length);
            Assert.Equal(shot.simData.Length, shot.frameCounts.Sum());
            // Ended because every ball stopped, well before the 15 s cap.
            Assert.True(shot.simData.Max(f => f.Ticks) < 15000);
            for (int i = 0; i < scene.Actors; i++)
            {
                var ball = (DPPEActor)scene.GetActor(i);
                Assert.True(!ball.IsActive || ball.isSleeping, "ball " + i + " still moves");
            }
            var first = shot.eventData[0];
            Assert.Equal(ShotEventType.BallCollision, first.EventType);
            Assert.Equal(0, first.BallId);
            Assert.Contains(shot.eventData, e => e.EventType == ShotEventType.CushionCollision && e.PairId >= 1 && e.PairId <= 6);
            Assert.Contains(shot.eventData, e => e.EventType == ShotEventType.BallCollision && e.BallId != 0 && e.PairId != 0);
            Assert.Equal(((DPPEActor)scene.GetActor(0)).Position.X, shot.lastCueBallPos.X);
        }

        [Fact]
        public void StraightShot_PocketsBall_AtTheAimedPocket()
        {
            // Object ball on the line from the cue ball to the top side pocket (index 4, at 0,4496).
            DPPEScene scene;
            var world = CreateWorld(new[] { new Vector2i(0, -1000), new Vector2i(0, 2000) }, out scene);

            var shot = Shoot(world, scene, new Vector2i(0, 3000));

            var pocket = shot.eventData.Single(e => e.EventType == ShotEventType.PocketCollision);
            Assert.Equal(1, pocket.BallId);
            Assert.Equal(4, pocket.PairId);
            Assert.False(scene.GetActor(1).IsActive);
            Assert.True(scene.GetActor(0).IsActive);
            Assert.Equal(ShotEventType.BallCollision, shot.eventData[0].EventType);
        }

        [Fact]
        public void SameShot_GivesSameResult()
        {
            var rack = Rack();
            DPPEScene scene1, scene2;
            var world1 = CreateWorld(rack, out scene1);
            var world2 = CreateWorld(rack, out scene2);
            var direction = new Vector2i(-6000, 350);

            var a = Shoot(world1, scene1, direction);
            var b = Shoot(world2, scene2, direction);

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
            var match = new Match(GameType.EightBall, "ai");
            Assets.Scripts.Pool.Pool.Model = new ModelLocator { Match = match };
            for (int i = 1; i < match.Balls.Length; i++)
            {
                if (i != 3 && i != 12)
                {
                    match.Balls[i].Pocket(0);
                }
            }
            match.Balls[0].Set(3000, 0);
            match.Balls[3].Set(-3000, 1800);
            match.Balls[12].Set(500, -2000);
            DPPEScene scene;
            var world = CreateWorld(match.Balls.Select(b => b.Position).ToArray(), out scene);
            for (int i = 0; i < match.Balls.Length; i++)
            {
                scene.FindActor(i).IsActive = match.Balls[i].State == BallState.Live;
            }
            var ai = new Drarorel.DPPE.ai.AIPlayer();
            ai.Init(scene, 1f, 0.5f, null, false);

            var shots = ai.GetFilteredShots(BallUtil.GetBallsByType(BallTypes.Solid), 0, null, GamePhase.Default);

            Assert.NotEmpty(shots);
            var shot = shots[0];
            int force = Math.Max(1000, Math.Min(shot.Force, 9000));
            var result = Shoot(world, scene, new Vector2i(shot.Direction.X * force / 1000, shot.Direction.Y * force / 1000));
            var firstHit = result.eventData.First(e => e.EventType == ShotEventType.BallCollision);
            Assert.Equal(0, firstHit.BallId);
            Assert.Equal(3, firstHit.PairId);
        }
    }
}
