using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.ClientSDK.Debugging;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Runtime;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>
    /// The system jobs of the running game: server events over the comet, suspend and resume, the restart
    /// request. Each starts in the club of the shared in-process game.
    /// </summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class SystemTests
    {
        readonly GameFixture game;

        public SystemTests(GameFixture game) { this.game = game; }

        /// <summary>The club state's sync controller (the state holds it for its resume processors).</summary>
        static SyncController Sync(object state)
        {
            return (SyncController)typeof(ClubStateCtrl).GetField("syncController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(state);
        }

        [Fact]
        public void CometEvent_PushedByTheServer_ReachesTheClubsCurrencyProcessor()
        {
            game.ToClub();
            long coins = PoolRoot.Model.Owner.Coins;

            // The server's test hook queues a UserChange (one coin) for this session; it comes back only
            // over the comet long-poll, then through the game's event consumer and the club's processor.
            using (var service = ServiceProvider.Get<IApplicationService>()) service.SendEvent();

            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins + 1, 45), "coins stayed " + PoolRoot.Model.Owner.Coins);
        }

        /// <summary>Sees each event the router offers the state before the state's own processors, and takes none.</summary>
        sealed class Spy : AbstractControllerEventProcessor
        {
            public readonly List<AbstractControllerEvent> Offered = new List<AbstractControllerEvent>();
            public override bool CanProcess(AbstractControllerEvent e) { Offered.Add(e); return false; }
            public override void ProcessEvent(AbstractControllerEvent e) { }
        }

        static object Field(object on, string name)
        {
            for (Type t = on.GetType(); ; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return f.GetValue(on);
            }
        }

        /// <summary>An operator's request to the server stand-in (it needs no session).</summary>
        void Admin(string method, string args)
        {
            using (var http = new System.Net.Http.HttpClient())
                http.PostAsync("http://127.0.0.1:" + game.Port + "/", new System.Net.Http.StringContent("RQ1|MN" + method + "\r\n" + args)).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void ConfigChanges_PushedByTheServer_ReachTheClubsProcessors_WhichTakeThem()
        {
            game.ToClub();
            var processors = (List<AbstractControllerEventProcessor>)Field(game.State, "eventProcessors");
            var spy = new Spy();
            processors.Insert(0, spy);
            try
            {
                // The operator changes a content key and the application's settings; the server tells the session over the comet.
                Admin("Admin.SetContent", "[{\"notice\":\"maintenance at noon\"}]");
                Admin("Admin.ApplicationModified", "[]");
                Assert.True(game.RunUntil(() => spy.Offered.OfType<GameModifiedServerEvent>().Any() && spy.Offered.OfType<ApplicationModifiedServerEvent>().Any(), 45), "the changes did not reach the club");
                Assert.Equal(new[] { "notice" }, spy.Offered.OfType<GameModifiedServerEvent>().Single().Data.ModifiedKeys);
                Assert.DoesNotContain((List<AbstractControllerEvent>)Field(PoolRoot.Controller.EventRouter, "eventList"), e => e is GameModifiedServerEvent || e is ApplicationModifiedServerEvent);
            }
            finally
            {
                processors.Remove(spy);
            }
        }

        [Fact]
        public void SuspendAndResume_InTheClub_HoldsTheSyncUntilTheResumeFinishes()
        {
            game.ToClub();
            SyncController sync = Sync(game.State);
            game.RunUntil(() => false, 1.5);

            Engine.SetPaused(true);
            game.RunUntil(() => false, 0.5);
            Assert.False(sync.IsSyncInProgress);
            Engine.SetPaused(false);

            Assert.True(game.RunUntil(() => sync.IsSyncInProgress, 5), "the resume did not start");
            Assert.True(game.RunUntil(() => !sync.IsSyncInProgress, 30), "the resume did not finish");
            Assert.IsType<ClubStateCtrl>(game.State);
        }

        [Fact]
        public void SuspendAndResume_InABotMatch_SendsTheSyncAndGoesOnWhenItsEchoComesBack()
        {
            game.ToClub();
            MatchTests.Play(game);
            Assert.True(game.RunUntil(() => game.State is MatchStateCtrl, 60), "no match started: " + string.Join(",", game.Seen.Select(t => t.Name)) + "; " + string.Join("\n", game.Errors.Take(8)));
            object match = game.State;
            var sync = (MatchSyncController)typeof(MatchStateCtrl).BaseType.GetField("matchSyncController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(match);
            var router = PoolRoot.Controller.EventRouter;
            game.RunUntil(() => false, 1.5);

            int sent = 0, finished = 0;
            sync.OnSyncStarted += () => sent++;
            sync.OnSyncFinished += () => finished++;
            Engine.SetPaused(true);
            game.RunUntil(() => false, 0.5);
            Engine.SetPaused(false);

            // The resume holds the match and sends the sync to the room; only the server's echo of it (or the match's
            // end) ends the sync.
            Assert.True(game.RunUntil(() => sync.IsSyncInProgress, 5), "the resume did not hold the match");
            Assert.True(game.RunUntil(() => sent == 1, 10), "no sync was sent");
            Assert.True(game.RunUntil(() => finished == 1, 30), "the sync's echo did not come back");
            Assert.Same(match, game.State);
            Assert.Same(router, PoolRoot.Controller.EventRouter);

            // The match goes on: its menu gives up to the bot, and the after-match screen leads back to the club.
            MatchTests.GiveUp(game);
            Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonExit") != null, 40), "the give-up ended no match");
            MatchTests.Shown("ButtonExit").onClick.Invoke();
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 30));
        }

        [Fact]
        public void ServerStopped_InTheClub_ShowsTheLostConnection_AndTheNewServerLosingTheSessionRestartsTheGame()
        {
            game.ToClub();
            SyncController sync = Sync(game.State);
            var router = PoolRoot.Controller.EventRouter;

            game.StopServer();
            try
            {
                Assert.True(game.RunUntil(() => sync.IsSyncInProgress && UnityEngine.Object.FindObjectsOfType<BaseMediator>().Any(m => m.GetType().Name == "MatchSyncPopUpMediator" && m.Inited), 30), "the lost connection was not shown");
            }
            finally
            {
                game.StartServer();
            }

            // The new server knows no session: the next comet or request gets SessionBad, and the error handler
            // restarts the game, which logs in again and comes back to the club.
            Assert.True(game.RunUntil(() => PoolRoot.Controller.EventRouter != router, 60), "the lost session restarted nothing");
            game.ToClub();
        }

        [Fact]
        public void Maintenance_ShowsTheSystemDialog_WhoseOkRetriesTheCallWhenTheServerIsBack_InTheSameSession()
        {
            game.ToClub();
            var router = PoolRoot.Controller.EventRouter;
            long coins = PoolRoot.Model.Owner.Coins;

            Admin("Admin.Maintenance", "[true]");
            try
            {
                using (var service = ServiceProvider.Get<IApplicationService>()) service.SendEvent();
                Assert.True(game.RunUntil(() => MatchTests.Shown("b2b1") != null, 20), "no system dialog");
                Assert.Equal("SDK/OnNetError/Maintenance", UnityEngine.Object.FindObjectsOfType<DialogPopUpMediator>().Single(d => d.name.StartsWith("SystemDialogPopUp")).Message);
            }
            finally
            {
                Admin("Admin.Maintenance", "[false]");
            }

            // The call is held until the dialog's OK (its first button; the second asks support); then it is sent again and
            // goes through, and the session stays.
            Assert.Equal(coins, PoolRoot.Model.Owner.Coins);
            MatchTests.Shown("b2b1").onClick.Invoke();
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins + 1, 30), "the call was not sent again");
            Assert.Same(router, PoolRoot.Controller.EventRouter);
            Assert.Null(MatchTests.Shown("b2b1"));
        }

        [Fact]
        public void DebugMenu_GestureOpensThePrompt_AndAWrongPassphraseIsRefused()
        {
            game.ToClub();
            // The SDK starts its mandatory debug-menu provider on its own, after the start.
            Assert.True(game.RunUntil(() => GameObject.Find("DebugMenuManager") != null, 20), "no debug menu manager");

            // Five fingers held and a sixth lifted in the bottom-left corner.
            var touches = Enumerable.Range(0, 5).Select(i => new Touch { fingerId = i, position = new Vector2(400 + 50 * i, 300), phase = TouchPhase.Stationary }).ToList();
            touches.Add(new Touch { fingerId = 5, position = new Vector2(10, 10), phase = TouchPhase.Ended });
            Engine.Touches = touches.ToArray();
            try
            {
                Assert.True(game.RunUntil(() => DebugMenuProvider.show, 2), "the gesture did not open the passphrase prompt");
            }
            finally
            {
                Engine.Touches = new Touch[0];
            }

            DebugMenuProvider.passInput = "not the passphrase";
            Engine.GuiClick = "OK";
            Engine.SendToAll("OnGUI");

            Assert.True(DebugMenuProvider.show, "the prompt closed on a wrong passphrase");
            Assert.Null(GameObject.Find("DebugMenuX"));

            Engine.GuiClick = "Cancel";
            Engine.SendToAll("OnGUI");
            Assert.False(DebugMenuProvider.show);
        }

        [Fact]
        public void DebugPanel_PlacedInTheScene_BuildsItsPanelOverThePopUps_AndShowsTheFrameRate()
        {
            game.ToClub();
            // A scene object: its mediator's Start builds the panel from its Prefab field under the special pop-up parent.
            var host = new GameObject("DebugPanel");
            host.SetActive(false);
            var panel = (BaseMediator)host.AddComponent(typeof(PoolRoot).Assembly.GetType("DebugPanelMediator", true));
            typeof(BaseMediator).GetField("Prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, Resources.Load<GameObject>("Prefabs/DebugPanel"));
            host.SetActive(true);
            try
            {
                Assert.True(game.RunUntil(() => panel.UI != null, 2), "the panel was not built");
                Assert.Same(PoolRoot.UI.SpecialPopUpParent.transform, panel.UI.transform.parent);
                var fps = panel.UI.transform.Find("FPSTextField").GetComponent<UnityEngine.UI.Text>();
                Assert.True(game.RunUntil(() => !string.IsNullOrEmpty(fps.text), 3), "no frame rate shown");
                // Frames counted over half a second of frame times: the engine's frame rate, cut to a whole number.
                Assert.InRange(int.Parse(fps.text), (int)(1 / Engine.FrameTime) - 2, (int)(1 / Engine.FrameTime) + 1);
            }
            finally
            {
                UnityEngine.Object.Destroy(host);
                UnityEngine.Object.Destroy(panel.UI);
            }
        }

        [Fact]
        public void RestartAppRequest_InTheClub_ReloadsTheSceneAndComesBackToTheClub()
        {
            game.ToClub();
            object club = game.State;
            var router = PoolRoot.Controller.EventRouter;

            router.DispatchEvent(new RestartAppRequestCtrlEvent());

            Assert.True(game.RunUntil(() => PoolRoot.Controller.EventRouter != router, 10), "the scene was not reloaded");
            game.ToClub();
            Assert.NotSame(club, game.State);
            Assert.IsType<ClubStateCtrl>(game.State);
        }

        [Fact]
        public void RestartAppRequest_OnTheAfterMatchScreen_RefusesTheRematchAndGoesOnToTheClubsRestart()
        {
            game.ToClub();
            MatchTests.Play(game);
            Assert.True(game.RunUntil(() => game.State is MatchStateCtrl, 60), "no match started");
            MatchTests.GiveUp(game);
            Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonExit") != null, 40), "the give-up ended no match");
            var view = UnityEngine.Object.FindObjectsOfType<AfterMatchPopUpMediator>().Single().View;
            Assert.False(view.BubbleOpponent.activeSelf);
            var router = PoolRoot.Controller.EventRouter;

            // The after-match screen takes the request at once: the rematch is refused, and the request goes back to the
            // router, where the next state (the club, through Exit) restarts the game with it.
            router.DispatchEvent(new RestartAppRequestCtrlEvent());
            Assert.True(game.RunUntil(() => view.BubbleOpponent.activeSelf, 5), "the rematch was not refused");
            Assert.EndsWith("TextDontWant", view.BubbleOpponentText.text);
            MatchTests.Shown("ButtonExit").onClick.Invoke();
            Assert.True(game.RunUntil(() => PoolRoot.Controller.EventRouter != router, 30), "the scene was not reloaded");
            game.ToClub();
        }
    }
}
