using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>
    /// The whole program in the test process, one per process: the game-server stand-in on a free port, the
    /// example's scene built over a copy of Resources that points at it, and the engine's frame loop stepped
    /// by the tests in real time.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly List<string> serverLines = new List<string>();
        Process server;
        readonly string folder;
        readonly List<string> errors = new List<string>();
        readonly List<Type> seen = new List<Type>();
        string[] startErrors;

        public GameFixture() : this(0) { }

        /// <summary>Another program on the server stand-in already listening on port (0: starts its own on a free port);
        /// its scene is the example's unless another is given (a tool's scene with its own starter).</summary>
        internal GameFixture(int port, string sceneName = Example.Program.SceneName, Action buildScene = null)
        {
            folder = Path.Combine(Path.GetTempPath(), "pool-game-" + Guid.NewGuid().ToString("N"));
            string resources = Path.Combine(folder, "Resources");
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "Resources"), resources);
            Port = port != 0 ? port : FreePort();
            string config = Path.Combine(resources, "platform_local.xml.txt");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"127\.0\.0\.1:\d+", "127.0.0.1:" + Port));

            if (port == 0) StartServer();

            Engine.ResourcesPath = resources;
            Engine.PersistentDataPath = Path.Combine(folder, "data");
            Application.logMessageReceivedThreaded += (text, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) lock (errors) errors.Add(text);
            };
            Example.Program.DefineLayers();
            Engine.AddScene(sceneName, buildScene ?? Example.Program.BuildScene);
            Application.LoadLevel(sceneName);
        }

        /// <summary>The port the server stand-in listens on.</summary>
        public int Port { get; }

        /// <summary>The server stand-in's console lines so far (it prints each method it answers).</summary>
        public IList<string> ServerLines { get { lock (serverLines) return serverLines.ToArray(); } }

        /// <summary>Starts the server stand-in on Port (again after StopServer: its sessions are then gone).</summary>
        public void StartServer()
        {
            var info = new ProcessStartInfo("dotnet", "GameServer.dll " + Port)
            {
                WorkingDirectory = AppContext.BaseDirectory, UseShellExecute = false,
                RedirectStandardOutput = true, RedirectStandardError = true,
            };
            var listening = new ManualResetEventSlim();
            server = new Process { StartInfo = info };
            server.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (serverLines) serverLines.Add(e.Data);
                if (e.Data.Contains("listening")) listening.Set();
            };
            server.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (serverLines) serverLines.Add(e.Data); };
            server.Start();
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            if (!listening.Wait(TimeSpan.FromSeconds(30))) throw new InvalidOperationException("the game-server stand-in did not start");
        }

        /// <summary>Stops the server stand-in and waits for its end.</summary>
        public void StopServer()
        {
            if (server == null) return;
            if (!server.HasExited) server.Kill();
            server.WaitForExit();
            server.Dispose();
        }

        /// <summary>The app FSM's current state controller (null before the start or between states).</summary>
        public object State
        {
            get { return PoolRoot.Controller == null || PoolRoot.Controller.Fsm == null ? null : PoolRoot.Controller.Fsm.CurrentState; }
        }

        /// <summary>Error and exception logs so far.</summary>
        public IList<string> Errors { get { lock (errors) return errors.ToArray(); } }

        /// <summary>Error and exception logs up to the start's end (the club, or the tutorial start for a new player).</summary>
        public IList<string> StartErrors { get { return startErrors; } }

        /// <summary>The state types RunUntil has seen, in order.</summary>
        public IList<Type> Seen { get { return seen.ToArray(); } }

        /// <summary>Steps the engine's frames in real time until done() or the seconds have passed, on the clock and in the
        /// game's own time (a busy machine's slow frames don't shorten the wait); returns done().</summary>
        public bool RunUntil(Func<bool> done, double seconds = 30)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double played = 0;
            while (!done())
            {
                if ((clock.Elapsed.TotalSeconds >= seconds && played >= seconds) || Engine.HasQuit) return false;
                float frame = Engine.FrameTime;
                played += frame;
                TimeSpan due = clock.Elapsed + TimeSpan.FromSeconds(frame);
                Engine.Step(frame);
                object state = State;
                if (state != null && (seen.Count == 0 || seen[seen.Count - 1] != state.GetType())) seen.Add(state.GetType());
                TimeSpan wait = due - clock.Elapsed;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
            }
            return true;
        }

        /// <summary>
        /// From the start (or a calm state) to the club: waits for the start to end, and for a new guest passes the
        /// tutorial the game's own way (TutorialDriver: a tap in the scene, the shots, try again / skip, then the
        /// tutorial end's guest button).
        /// </summary>
        public void ToClub()
        {
            WaitForStart();
            bool arriving = State is TutorialStartStateCtrl;
            if (arriving) TutorialDriver.ToClub(this);
            Assert.True(RunUntil(() => State is ClubStateCtrl, 30), "the tutorial ended in " + Describe(State));
            // The server's offer screen, pushed at log-in, opens on the first arrival: its title is kept (Offer) and it is
            // closed with its cancel button, so the club is calm.
            if (arriving && RunUntil(() => GameObject.Find("CancelButton") != null, 5))
            {
                Offer = GameObject.Find("Header").GetComponent<Drarorel.ClientSDK.Localization.LocalizableText>().text;
                GameObject.Find("CancelButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                RunUntil(() => GameObject.Find("CancelButton") == null, 5);
            }
        }

        /// <summary>The title of the server's offer screen that the first arrival in the club showed (ToClub closed it).</summary>
        public string Offer { get; private set; }

        /// <summary>Runs until the start has ended (in the club, or in the tutorial start for a new player).</summary>
        public void WaitForStart()
        {
            if (startErrors != null) return;
            Assert.True(RunUntil(() => State is ClubStateCtrl || State is TutorialStartStateCtrl, 60), "the start ended in " + Describe(State));
            startErrors = Errors.ToArray();
        }

        string Describe(object state)
        {
            string errorLogs = string.Join("\n", Errors.Distinct().Take(12));
            return (state == null ? "no state" : state.GetType().Name) + (errorLogs.Length == 0 ? "" : "; error logs:\n" + errorLogs);
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            try { StopServer(); } catch (InvalidOperationException) { }
            try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>The program's start, run in-process against the game-server stand-in.</summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game) { this.game = game; }

        [Fact]
        public void Start_ReachesTheTutorialStartForANewGuestAndThenTheClub()
        {
            game.WaitForStart();
            Assert.Equal(new[] { "LoadingAppStateCtrl", "TutorialStartStateCtrl" }, game.Seen.Select(t => t.Name).Take(2));
            Assert.True(game.StartErrors.Count == 0, string.Join("\n", game.StartErrors));

            game.ToClub();
            Assert.IsType<ClubStateCtrl>(game.State);
        }
    }
}
