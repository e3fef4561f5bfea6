using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;
using UnityEngine;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>
    /// After a win: the won match completes the daily challenge, whose reward reaches the balance, then the
    /// prompts: the game asks whether the player likes it, a like leads to the rate prompt and its store page, each answer
    /// kept on the player's profile. Also the fortune wheel's own canvas and its spin by a swipe.
    /// </summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class PromptTests
    {
        readonly GameFixture game;

        public PromptTests(GameFixture game) { this.game = game; }

        [Fact]
        public void Win_AgainstAPlayerWhoGivesUp_CompletesTheDailyChallengeWithItsRewardThenAsksForALikeAndTheRatingOpensTheStore()
        {
            game.ToClub();
            var owner = PoolRoot.Model.Owner;
            // A player who hasn't answered the prompts yet and last saw them ten matches ago (the game's spacing).
            owner.WantsToRateApp = true;
            owner.AlreadySeenRateAppPopUp = false;
            owner.RateAppShownAtMatchCount = owner.Stats.MatchesPlayed - 10;
            int errors = game.Errors.Count;
            Assert.True(game.RunUntil(() => PoolRoot.Model.DailyChallenge != null, 10), "no daily challenge");
            bool winTaskOpen = !PoolRoot.Model.DailyChallenge.Tasks.Single(t => t.Key == "match_win").Completed;

            int joins = Calls("Lobby.Join");
            var stage = MatchTests.Play(game);
            Assert.True(game.RunUntil(() => Calls("Lobby.Join") > joins, 20), "the owner joined no lobby");

            // Another player joins the same stage's lobby, meets the owner, confirms the match and gives up at once.
            Task<string> other = Task.Run(() => GiveUpOpponent(game.Port, stage.Settings.Lobby, stage.ID));
            bool ended = game.RunUntil(() => game.State != null && game.State.GetType().Name == "AfterMatchStateCtrl" || other.IsFaulted, 90);
            Assert.False(other.IsFaulted, other.Exception?.InnerException?.Message);
            Assert.True(ended, "states: " + string.Join(",", game.Seen.Select(t => t.Name)));
            Assert.Equal(owner.UserID, PoolRoot.Model.Match.Winner.UserID);

            Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonExit") != null, 20));
            // The after-match screen counts the prize, twice the entry fee, up from 0.
            var money = UnityEngine.Object.FindObjectsOfType<AfterMatchPopUpMediator>().Single().View.TextMoney;
            Assert.True(game.RunUntil(() => money.text == (stage.EntryFee.Amount * 2).ToString(), 5), "the won money shows " + money.text);
            // The match's prize is in; the level's and the challenge's rewards reach the balance in the club.
            long coins = owner.Coins;
            Assets.Scripts.Pool.Events.AfterMatch.PlayerProgressedEvent progressed = null;
            Action<Assets.Scripts.Pool.Events.AfterMatch.PlayerProgressedEvent> onProgress = e => progressed = e;
            PoolRoot.Observer.AddListener(onProgress);
            MatchTests.Shown("ButtonExit").onClick.Invoke();
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 30));

            // Back in the club: the progress pop-up, the daily challenge and the like question. The won match was the challenge's one
            // task (the server counts the day's first win), so the whole challenge is done; its pop-up plays the task, the day and
            // its reward, then shows the challenge finished. On a new level that unlocks items, those come first, then the challenge,
            // then the like question; without, "let's play more" opens the stage selection, over which the like question comes at
            // once, and the challenge after it. A like leads to the rate prompt, which waits for the challenge.
            bool challengeShown = false, liked = false;
            Assert.True(game.RunUntil(() =>
            {
                ClubJobsTests.ThroughTheProgress();
                foreach (string view in new[] { "UnlockCuesPopUp", "UnlockItemsPopUp" }) MatchTests.Shown("BackButton", view)?.onClick.Invoke();
                var back = MatchTests.Shown("BackButton", "DailyChallengePopUp");
                if (back != null && Active("CompletedGroup") && Active("FinishedGroup"))
                {
                    challengeShown = true;
                    back.onClick.Invoke();
                }
                var like = MatchTests.Shown("LikeButton", "LikeDislikePopUp");
                if (like != null && !liked)
                {
                    liked = true;
                    like.onClick.Invoke();
                }
                return MatchTests.Shown("RateButton", "RateAppPopUp") != null;
            }, 40), "no rate prompt; errors: " + string.Join(" | ", game.Errors.Distinct().TakeLast(5)));
            PoolRoot.Observer.RemoveListener(onProgress);
            Assert.True(liked, "no like question");
            Assert.True(winTaskOpen, "the owner had won a match today before");
            Assert.True(challengeShown, "the finished challenge was not shown");
            var challenge = PoolRoot.Model.DailyChallenge;
            Assert.True(challenge.Completed && challenge.Tasks.Single(t => t.Key == "match_win").Completed);
            long reward = Assets.Scripts.Utils.DailyChallengeProgressExt.CurrentDayReward(challenge, Drarorel.Multiplayer.CurrencyType.Coins).Amount;
            Assert.True(reward > 0);
            Assert.Equal(coins + (progressed?.RewardCoins ?? 0) + reward, owner.Coins);

            // The rate prompt after a like (first time: no "don't ask"); rating opens the store page and ends the prompts.
            Assert.Null(MatchTests.Shown("DontAskButton", "RateAppPopUp"));
            int opened = UnityEngine.Headless.Engine.OpenedUrls.Count;
            MatchTests.Shown("RateButton", "RateAppPopUp").onClick.Invoke();
            Assert.StartsWith("market://details?id=", UnityEngine.Headless.Engine.OpenedUrls.Skip(opened).Single());
            Assert.False(owner.WantsToRateApp);
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<RateAppPopUpMediator>() == null, 10), "the rate prompt stayed");
            Assert.NotNull(other.Result);
            Assert.DoesNotContain(game.Errors.Skip(errors), x => x.Contains("DailyChallenge") || x.Contains("LikeDislike") || x.Contains("RateApp"));
        }

        [Fact]
        public void Dislike_WithTheFeedbackDeclined_SkipsTheFeedbackNextTimeAndEndsThePrompts()
        {
            game.ToClub();
            var owner = PoolRoot.Model.Owner;
            owner.WantsToRateApp = true;
            owner.SkipFeedback = 0;

            // The like question as the match's end asks for it after a win; a dislike asks whether to give feedback.
            Dispatch("Assets.Scripts.Pool.Events.Club.ShowLikeMyAppCtrlEvent");
            Assert.True(game.RunUntil(() => MatchTests.Shown("DislikeButton", "LikeDislikePopUp") != null, 10), "no like question");
            MatchTests.Shown("DislikeButton", "LikeDislikePopUp").onClick.Invoke();
            Assert.True(game.RunUntil(() => MatchTests.Shown("NoButton", "FeedbackQuestionPopUp") != null, 10), "no feedback question");
            int saved = Calls("User.SetProfile");
            MatchTests.Shown("NoButton", "FeedbackQuestionPopUp").onClick.Invoke();
            Assert.Equal(1, owner.SkipFeedback);
            // The prompts' flags are kept on the player's profile (PoolGameUser -> User.SetProfile).
            Assert.True(game.RunUntil(() => Calls("User.SetProfile") > saved, 10), "the declined feedback was not saved on the server");
            Assert.True(owner.WantsToRateApp);

            // Next time a dislike goes without the feedback question, and the player isn't asked to rate any more.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<FeedbackQuestionPopUpMediator>() == null, 10), "the feedback question stayed");
            Dispatch("Assets.Scripts.Pool.Events.Club.ShowLikeMyAppCtrlEvent");
            Assert.True(game.RunUntil(() => MatchTests.Shown("DislikeButton", "LikeDislikePopUp") != null, 10), "no like question");
            MatchTests.Shown("DislikeButton", "LikeDislikePopUp").onClick.Invoke();
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<LikeDislikePopUpMediator>() == null, 10), "the like question stayed");
            Assert.Null(UnityEngine.Object.FindObjectOfType<FeedbackQuestionPopUpMediator>());
            Assert.False(owner.WantsToRateApp);
        }

        [Fact]
        public void RateLater_ThenTheNextRatePromptOffersDontAsk_WhichEndsThePrompts()
        {
            game.ToClub();
            var owner = PoolRoot.Model.Owner;
            owner.WantsToRateApp = true;
            owner.AlreadySeenRateAppPopUp = false;

            Dispatch("Assets.Scripts.Pool.Events.Club.ShowRateMyAppCtrlEvent");
            Assert.True(game.RunUntil(() => MatchTests.Shown("AskLaterButton", "RateAppPopUp") != null, 10), "no rate prompt");
            Assert.Null(MatchTests.Shown("DontAskButton", "RateAppPopUp"));
            MatchTests.Shown("AskLaterButton", "RateAppPopUp").onClick.Invoke();
            Assert.True(owner.AlreadySeenRateAppPopUp);
            Assert.True(owner.WantsToRateApp);
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<RateAppPopUpMediator>() == null, 10), "the rate prompt stayed");

            // The club keeps its pop-ups while the player stays: asked again after a visit to the wheel (a new club
            // screen), the player may now say never.
            PoolRoot.Observer.FireEvent(new Assets.Scripts.Pool.Events.Club.WheelOfFortuneOpenedEvent());
            Assert.True(game.RunUntil(() => game.State is Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortuneState.WheelOfFortuneStateCtrl, 10), "the wheel did not open");
            Fire("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 10), "the wheel was not left");
            Dispatch("Assets.Scripts.Pool.Events.Club.ShowRateMyAppCtrlEvent");
            Assert.True(game.RunUntil(() => MatchTests.Shown("DontAskButton", "RateAppPopUp") != null, 10), "no don't-ask button");
            MatchTests.Shown("DontAskButton", "RateAppPopUp").onClick.Invoke();
            Assert.False(owner.WantsToRateApp);
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<RateAppPopUpMediator>() == null, 10), "the rate prompt stayed");
        }

        [Fact]
        public void Wheel_OpenedFromTheClub_BuildsItsCanvasAndGivesTheCameraBackOnLeaving()
        {
            game.ToClub();
            float far = Camera.main.farClipPlane;
            int errors = game.Errors.Count;

            PoolRoot.Observer.FireEvent(new Assets.Scripts.Pool.Events.Club.WheelOfFortuneOpenedEvent());
            Assets.Scripts.Pool.View.Canvases.FortuneWheel.WheelOfFortuneMediator wheel = null;
            Assert.True(game.RunUntil(() => (wheel = UnityEngine.Object.FindObjectOfType<Assets.Scripts.Pool.View.Canvases.FortuneWheel.WheelOfFortuneMediator>()) != null
                && wheel.Inited, 10), "no wheel");
            // The gold wheel of the three with one item per prize, and the main camera drawing almost nothing behind it.
            Assert.NotNull(GameObject.Find("wheelGold"));
            int prizes = Assets.Scripts.Utils.MinigameExt.Slots(PoolRoot.Defs.Minigames.GetMinigame(Drarorel.Multiplayer.Content.MinigameTypes.Wheel)).Count;
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<FortuneWheel3DItemMediator>().Count(i => i.Inited) == prizes, 5), "the ring has no item per prize");
            Assert.Null(GameObject.Find("wheelBronze"));
            Assert.True(Camera.main.farClipPlane < far);
            // Every lookup of the wheel and its items (the landing item included) finds its part: nothing is logged.
            Assert.Empty(game.Errors.Skip(errors));

            Fire("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 10), "the wheel was not left");
            Assert.Equal(far, Camera.main.farClipPlane);
        }

        [Fact]
        public void Wheel_SpunByASwipe_PaysTheEntryLandsAndItsPrizeReachesTheBalance()
        {
            game.ToClub();
            PoolRoot.Observer.FireEvent(new Assets.Scripts.Pool.Events.Club.WheelOfFortuneOpenedEvent());
            Assets.Scripts.Pool.View.Canvases.FortuneWheel.WheelOfFortuneMediator wheel = null;
            Assert.True(game.RunUntil(() => (wheel = UnityEngine.Object.FindObjectOfType<Assets.Scripts.Pool.View.Canvases.FortuneWheel.WheelOfFortuneMediator>()) != null
                && wheel.Inited && game.State is Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortuneState.WheelOfFortuneStateCtrl, 10), "no wheel");
            var owner = PoolRoot.Model.Owner;
            var minigame = PoolRoot.Defs.Minigames.GetMinigame(Drarorel.Multiplayer.Content.MinigameTypes.Wheel);
            long coins = owner.Coins, cash = owner.Cash;
            // The game's rule: stars pay the entry when they reach it, else cash.
            long entryCash = owner.Stars >= minigame.EntryStars ? 0 : minigame.EntryHC;
            int slot = -1, rested = 0, plays = Calls("Gamble.PlayMinigame"), errors = game.Errors.Count;
            Action<Assets.Scripts.Pool.Events.WheelOfFortune.MinigameWinSlotAssignedEvent> landed = e => slot = e.WinningSlot;
            Action<Assets.Scripts.Pool.Events.WheelOfFortune.WheelOfFortuneRewardClaimFinishedEvent> rest = e => rested++;
            PoolRoot.Observer.AddListener(landed);
            PoolRoot.Observer.AddListener(rest);
            try
            {
                // A swipe to the right: the mouse pressed, moved a frame at a time and released.
                int frame = 0;
                game.RunUntil(() => { frame++; UnityEngine.Headless.Engine.SetMouse(new Vector3(300 + 120 * Math.Min(frame, 6), 300, 0), frame <= 6); return frame > 7; });
                Assert.True(game.RunUntil(() => slot >= 0, 20), "the swipe spun no wheel");
                Assert.Equal(plays + 1, Calls("Gamble.PlayMinigame"));

                // The wheel slows down, comes round to the server's slot, lands and pays the prize, then rests again.
                var prize = Assets.Scripts.Utils.MinigameExt.Slots(minigame)[slot];
                bool isCash = prize.Currency == Drarorel.Multiplayer.CurrencyType.Cash;
                Assert.True(game.RunUntil(() => rested > 0, 40), "the wheel did not come to rest; errors: " + string.Join(" | ", game.Errors.Distinct().TakeLast(5)));
                Assert.Equal(coins + (isCash ? 0 : prize.Amount), owner.Coins);
                Assert.Equal(cash - entryCash + (isCash ? prize.Amount : 0), owner.Cash);
                Assert.True(wheel.finalItem.Inited && wheel.finalItem.name.Contains("item_fortune"), "the wheel landed on no item of its ring");
                Assert.DoesNotContain(game.Errors.Skip(errors), x => x.Contains("OnThrow"));
            }
            finally
            {
                PoolRoot.Observer.RemoveListener(landed);
                PoolRoot.Observer.RemoveListener(rest);
            }
            Fire("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 10), "the wheel was not left");
        }

        /// <summary>Fires a view's event (internal to the game) as its button does.</summary>
        static void Fire(string eventType)
        {
            Type type = typeof(ClubStateCtrl).Assembly.GetType(eventType, true);
            typeof(IGlobalObserver).GetMethod("FireEvent").MakeGenericMethod(type).Invoke(PoolRoot.Observer, new[] { Activator.CreateInstance(type, true) });
        }

        /// <summary>Hands the game's controller a prompt event (internal to the game) as MatchEndEventProcessor does.</summary>
        static void Dispatch(string eventType)
        {
            object e = Activator.CreateInstance(typeof(ClubStateCtrl).Assembly.GetType(eventType, true), true);
            PoolRoot.Controller.EventRouter.DispatchEvent((Assets.Scripts.Common.Events.AbstractControllerEvent)e);
        }

        static bool Active(string name) { return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy); }

        int Calls(string method) { return game.ServerLines.Count(l => l.StartsWith(method)); }

        /// <summary>A second player (the server's own client protocol) who joins the stage's lobby, takes the room,
        /// confirms the match start and gives up once the first turn starts.</summary>
        static string GiveUpOpponent(int port, string lobby, short stageID)
        {
            using (var c = new GameServerTests.Client(port))
            {
                c.Login();
                string room = c.JoinRoom(lobby, stageID, "opponent");
                c.Call("Room.Connect", "/gw/", "|RI" + room, "{}", 0);
                c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":20}", "[]");
                bool started = false;
                for (int i = 0; !started && i < 60; i++)
                {
                    started = c.Events().Any(e => (int)e["type"] == 60 && (int)e["data"]["type"] == 25);
                }
                Assert.True(started, "no turn started");
                JsonObject reply = c.Call("Room.Send", "/gw/", "|RI" + room, "{\"type\":40}", "[]");
                Assert.Null(reply["error"]);
                return room;
            }
        }
    }
}
