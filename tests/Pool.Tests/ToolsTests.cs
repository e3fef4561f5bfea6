using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Pool.Controller.AppFsm.TestPlaybackState;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.sampler;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>
    /// The debug and test tools, each started from its own starter component in a scene of its own, in a program of
    /// its own (Isolated: its own engine, statics and framework), as the example starts the game.
    /// </summary>
    public class ToolsTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A game type by name (the tools kept out of the build until they compile are named, not referenced).</summary>
        static Type Game(string name) { return typeof(PoolRoot).Assembly.GetType(name, true); }

        /// <summary>Serialized fields are set before Awake: the object is built inactive, then activated.</summary>
        static GameObject Starter(string type, params (string field, object value)[] fields)
        {
            var starter = new GameObject("Starter");
            starter.SetActive(false);
            Component c = starter.AddComponent(Game(type));
            foreach (var (field, value) in fields) c.GetType().GetField(field, Any).SetValue(c, value);
            starter.SetActive(true);
            return starter;
        }

        static void Scene(string name, Action build)
        {
            Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            Example.Program.DefineLayers();
            Engine.AddScene(name, build);
            Application.LoadLevel(name);
        }

        [Fact]
        public void Sandbox_FromItsStarter_LogsInAndPlaysBackTheShotItComputesItself()
        {
            Isolated.Start(typeof(ToolsTests).FullName, nameof(Sandbox)).Join(240);
        }

        static void Sandbox()
        {
            // The example's scene with the sandbox's starter in place of the game's (the server stand-in is its own).
            var me = new GameFixture(0, "SceneSandbox", () =>
            {
                Example.Program.BuildScene();
                GameObject starter = GameObject.Find("Starter");
                UnityEngine.Object.DestroyImmediate(starter.GetComponent<GameStarter>());
                starter.AddComponent(Game("Assets.Scripts.Pool.Sandbox.TestPlayback.TestPlaybackGameStarter"));
            });
            try
            {
                Assert.True(me.RunUntil(() => me.State is TestPlaybackStateCtrl, 60), "the sandbox did not reach its playback: " + string.Join(",", me.Seen.Select(t => t.Name)) + "; " + string.Join("\n", me.Errors.Take(8)));
                Assert.DoesNotContain(me.Seen, t => t.Name == "TutorialStartStateCtrl" || t.Name == "ClubStateCtrl");
                me.RunUntil(() => false, 1);

                // The owner's shot toward the black enters the sandbox's chain as the state sends it on (the sandbox shows
                // no table to aim on): its processor computes it on the sandbox's own physics, and the screen plays it back.
                PlayShotEvent shot = null;
                PoolRoot.Observer.AddListener<PlayShotEvent>(e => shot = e);
                var scene = PoolRoot.Model.Physics.Scene;
                var from = ((Drarorel.DPPE.scene.DPPEActor)scene.FindActor(0)).Position;
                var to = ((Drarorel.DPPE.scene.DPPEActor)scene.FindActor(8)).Position;
                double length = Math.Sqrt((double)(to.X - from.X) * (to.X - from.X) + (double)(to.Y - from.Y) * (to.Y - from.Y));
                var aim = new Drarorel.Multiplayer.Maths.Vector2i((int)((to.X - from.X) * 1000 / length), (int)((to.Y - from.Y) * 1000 / length));
                Vector3 cue = BallUtil.BallTransforms[0].position;
                PoolRoot.Controller.EventRouter.DispatchEvent(new SendShotRequestCtrlEvent(new Drarorel.Multiplayer.Rooms.Messages.ShotStartData { Direction = aim }));

                Assert.True(me.RunUntil(() => shot != null, 20), "no shot was computed");
                Assert.True(shot.ShotData.frameCounts[0] > 2, "the computed shot moves no cue ball");
                Assert.True(me.RunUntil(() => BallUtil.BallTransforms[0].position != cue, 20), "the shot was not played back");
                Assert.True(me.RunUntil(() => !PoolRoot.Model.IsShotAnimPlaying, 30), "the playback did not end");
            }
            finally
            {
                me.Dispose();
            }
        }
        static GameObject UiRoot(string name, GameObject canvas)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(canvas.transform, false);
            return go;
        }

        [Fact]
        public void AIScene_FromItsStarter_ShowsTheTableAndTheAIGui()
        {
            Isolated.Start(typeof(ToolsTests).FullName, nameof(AIScene)).Join(60);
        }

        static void AIScene()
        {
            Scene("SceneAI", () =>
            {
                var canvas = new GameObject("MainCanvas", typeof(Canvas));
                Starter("AIStarter", ("MainCanvas", canvas), ("GuiParent", UiRoot("GuiParent", canvas)), ("PopUpParent", UiRoot("PopUpParent", canvas)));
            });
            Engine.Run(5, 0.02f);

            Assert.Empty(Engine.Exceptions);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<AIGuiMediator>());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<TableMediator>());
            Assert.Equal(Drarorel.Multiplayer.Game.GameType.NineBall, PoolRoot.Model.Match.GameType);
        }

        [Fact]
        public void PhysicsTestScene_FromItsStarter_PutsTheCueBallInThePhysicsAndOnTheTable()
        {
            Isolated.Start(typeof(ToolsTests).FullName, nameof(PhysicsScene)).Join(60);
        }

        static void PhysicsScene()
        {
            Scene("ScenePhysicsTest", () =>
            {
                new GameObject("Balls");
                Starter("Assets.Scripts.Pool.Physics.PhysicsTest");
            });
            Assert.True(Engine.RunUntil(() => PoolRoot.Model != null && PoolRoot.Model.Physics.Scene != null, 100), "the physics test did not start: " + string.Join("\n", Engine.Exceptions.Take(5)));
            Engine.Run(2, 0.02f);

            // Its one test: the cue ball set at the origin, in the physics scene and on the table.
            Assert.Empty(Engine.Exceptions);
            Assert.Equal(16, BallUtil.BallTransforms.Length);
            Assert.Equal(new Vector3(0, 0.25f, 0), BallUtil.BallTransforms[0].localPosition);
            var actor = (Drarorel.DPPE.scene.DPPEActor)PoolRoot.Model.Physics.Scene.FindActor(0);
            Assert.True(actor.IsActive);
            Assert.Equal(new Drarorel.DPPE.math.Vector2Int(0, 0), actor.Position);
        }

        [Fact]
        public void Sampler_FromItsComponent_ShootsEverySpinAndPowerAndWritesTheFileTheParserReads()
        {
            Isolated.Start(typeof(ToolsTests).FullName, nameof(SamplerScene)).Join(120);
        }

        static void SamplerScene()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pool-sampler-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(folder, "trajectories.bytes");
            var errors = new System.Collections.Generic.List<string>();
            Application.logMessageReceivedThreaded += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) lock (errors) errors.Add(text); };
            Directory.CreateDirectory(folder);
            try
            {
                Engine.PersistentDataPath = folder;
                Scene("SceneSampler", () => new GameObject("Sampler").AddComponent<Sampler>());
                Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Rigidbody>().Length > 0, 5));

                // The stand-in's rigid bodies don't move: the first shot's balls are carried past the 18 units where the sampler
                // stops recording them; its later shots wake none (the shooter leaves the rigid bodies alone), so each records its start.
                foreach (Rigidbody ball in UnityEngine.Object.FindObjectsOfType<Rigidbody>()) ball.position += new Vector3(20, 0, 0);
                Assert.True(Engine.RunUntil(() => File.Exists(file), 3000), "no file written: " + string.Join("\n", Engine.Exceptions.Take(3)));
                Assert.Empty(Engine.Exceptions);
                lock (errors) Assert.Empty(errors);

                Engine.ResourcesPath = folder;
                var parser = new SamplerDataParser();
                parser.ParseFile();
                Assert.Equal((Sampler.X_SAMPLES + 1) * (Sampler.Y_SAMPLES + 1) * (Sampler.STRENGTH_SAMPLES + 1), parser.trajectories.Length);
                Assert.Equal(new short[] { -1, -1, 1, 0, 0, 2000, 0 }, parser.trajectories[0]);
                Assert.Equal(new short[] { 1, 1, 8, 0, 0 }, parser.trajectories[parser.trajectories.Length - 1]);
            }
            finally
            {
                PoolRoot.Model?.Physics.StopAimLine(true);
                Directory.Delete(folder, true);
            }
        }
    }
}
