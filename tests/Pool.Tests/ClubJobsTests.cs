/*
 * Runs the club's jobs end to end inside the running game held by GameFixture: shop purchases,
 * cues, minigames, free coins, level-ups and offers. Each test goes to the club and acts as the
 * player would, by clicking named buttons, firing view events through reflection or queuing
 * commands. It then polls with RunUntil until the model, the reported transaction state or the
 * shown screens reach the expected result. All tests share the global PoolRoot observer, model and
 * definitions. So a listener a test adds, or a definition field it patches, is removed or restored
 * again, often in a finally block. Jobs that need a player with nothing yet run in a separate
 * Isolated program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.Commands.Platform;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortuneState;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.WheelOfFortune;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.View.PopUps.AvatarShopPopUp;
using Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp;
using Assets.Scripts.Pool.View.PopUps.LevelUpPopUp;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>The club's jobs (shop, cues, minigames, free coins), each from the club through the game's own state,
    /// message sender and the game-server stand-in, and back.</summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class ClubJobsTests
    {
        /// <summary>
        /// Given by xUnit for the "Game" collection, so the running program, its player and the
        /// server state carry over from test to test.
        /// </summary>
        readonly GameFixture game;

        public ClubJobsTests(GameFixture game) { this.game = game; }

        /// <summary>Runs a job (a static method of this class taking the program) in a program of its own (Isolated) with a new
        /// player in the club: the shared player may have reached the top level and rank, with no next level and no locked stage.</summary>
        void AsANewPlayer(string job)
        {
            game.ToClub();
            // Isolated.Start gets this class's full name and the entry method NewPlayer. It then
            // gets the fixture's port and the job name, which become NewPlayer's two parameters in
            // that order.
            Isolated other = Isolated.Start(typeof(ClubJobsTests).FullName, nameof(NewPlayer), game.Port, job);
            // Keeps running the shared game until the other program has ended or the limit of 240
            // passes.
            game.RunUntil(() => !other.IsAlive, 240);
            other.Join(1);
        }

        /// <summary>
        /// Entry point of the isolated program. A fresh GameFixture on the shared server's port
        /// reaches the club, and then the named job runs with that fixture.
        /// </summary>
        static void NewPlayer(int port, string job)
        {
            var me = new GameFixture(port);
            try
            {
                me.ToClub();
                ((Action<GameFixture>)typeof(ClubJobsTests).GetMethod(job, BindingFlags.Static | BindingFlags.NonPublic).CreateDelegate(typeof(Action<GameFixture>)))(me);
            }
            finally
            {
                // Runs even when the job throws, so the other program quits and AsANewPlayer's
                // wait on IsAlive can end.
                Application.Quit();
                me.Dispose();
            }
        }

        /// <summary>Fires a view's event as its button does (the game's view events are internal to it).</summary>
        static void Press(string eventType, params object[] args)
        {
            // Passing true makes GetType throw when the name is not a type in the game's assembly,
            // so a mistyped event name fails here.
            Type type = typeof(ClubStateCtrl).Assembly.GetType(eventType, true);
            // The flags let the constructor be non-public. The args must fit one constructor, e.g.
            // a product and a Vector3 for ProductBuyConfirmedEvent.
            object e = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            // FireEvent is generic, so it is closed over the event's runtime type. This makes the
            // call the same as writing FireEvent of that type directly.
            typeof(IGlobalObserver).GetMethod("FireEvent").MakeGenericMethod(type).Invoke(PoolRoot.Observer, new[] { e });
        }

        /// <summary>Clicks the active button of this name, as the player does.</summary>
        static void Click(string name)
        {
            GameObject button = GameObject.Find(name);
            Assert.True(button != null, "no button " + name);
            // Invoking onClick runs the button's listeners directly, without checking whether the
            // button is interactable.
            button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        /// <summary>The last transaction state the game reports from now on.</summary>
        static Func<TransactionStateChangeEvent.State> WatchTransactions()
        {
            // Starts at None, so a caller can tell that no transaction was reported at all from
            // any reported result.
            var last = TransactionStateChangeEvent.State.None;
            Action<TransactionStateChangeEvent> watch = e => last = e.state;
            PoolRoot.Observer.AddListener(watch);
            // The returned function reads the variable the listener writes, so each call gives the
            // latest state reported since WatchTransactions ran.
            return () => last;
        }

        [Fact]
        public void StoreCatalogue_FillsTheCurrencyShopsFromTheStoreProvider()
        {
            game.ToClub();
            int before = game.Errors.Count; // earlier tests stop the server, when a fetch may fail

            // Both the coins and the cash package lists must fill within 20. On timeout, the
            // message lists the errors that mention Store.
            Assert.True(game.RunUntil(() => PoolRoot.Defs.CoinsPackages.GetAllItems().Count > 0 && PoolRoot.Defs.CashPackages.GetAllItems().Count > 0, 20),
                "no store packages: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Store"))));
            // Only the errors logged after this test began are checked, through Skip(before).
            Assert.DoesNotContain(game.Errors.Skip(before), x => x.Contains("OnGetStoreProducts"));
        }

        [Fact]
        public void CurrencyPackage_BoughtWithRealMoney_IsRefusedAsUnpaidAndNothingIsCredited()
        {
            game.ToClub();
            Assert.True(game.RunUntil(() => PoolRoot.Defs.CoinsPackages.GetAllItems().Count > 0, 20), "no coins packages");
            // The balance is read before the shop opens, so any credit from the refused purchase
            // would show in the final comparison.
            long coins = PoolRoot.Model.Owner.Coins;
            var transaction = WatchTransactions();

            Click("ShopButton");
            CurrencyShopItemMediator item = null;
            // The assignment inside the condition keeps the first initialised item, so it can be
            // used once the wait ends.
            Assert.True(game.RunUntil(() => (item = UnityEngine.Object.FindObjectsOfType<CurrencyShopItemMediator>().FirstOrDefault(x => x.Inited)) != null, 10), "no package in the shop");
            // Passing true also searches inactive children, so the buy button is found by name
            // wherever it sits in the item.
            item.UI.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == "ButtonBuy").onClick.Invoke();

            // A real-money package is expected to end Failed, not Successful, because the purchase
            // is not paid.
            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Failed, 20), "the purchase ended " + transaction());
            // A condition that is never true makes RunUntil simply run the game for the whole
            // limit, so a late credit would have time to land before the check.
            game.RunUntil(() => false, 1);
            Assert.Equal(coins, PoolRoot.Model.Owner.Coins);
            // The failure goes back to the shop it came from; back to the club.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CurrencyShopPopUpMediator>() != null, 10), "the shop is not shown again");
            Click("ButtonBack");
            // The shop is gone only once its mediator can no longer be found.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CurrencyShopPopUpMediator>() == null, 10), "the shop stayed");
        }

        [Fact]
        public void Cue_BoughtWithCoins_ChargesThePriceAndJoinsTheInventory()
        {
            game.ToClub();
            game.RunUntil(() => false, 2);
            GameProduct cue = PoolRoot.Defs.GetGameProduct(3);
            long price = cue.GetPrice("buy").Value.Amount;
            long coins = PoolRoot.Model.Owner.Coins;
            int cues = PoolRoot.Model.Inv.GetCues().Count;
            // This is a precondition: a player who can't afford the cue fails here, rather than on
            // a refused purchase later.
            Assert.True(coins >= price, "the new player can't afford the cue");
            var transaction = WatchTransactions();

            // Fires the event the buy confirmation would fire, carrying the cue and Vector3.zero,
            // so the shop's screens are skipped.
            Press("Assets.Scripts.Pool.Events.UI.ProductBuyConfirmedEvent", cue, Vector3.zero);

            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "the purchase ended " + transaction());
            // The balance is polled because it may update after the transaction report. For
            // example, 1000 coins and a price of 250 make the test wait for 750.
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins - price, 10), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + (coins - price));
            // Exactly one cue is added by one purchase.
            Assert.Equal(cues + 1, PoolRoot.Model.Inv.GetCues().Count);
            // The new cue's case, then back to the club.
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }

        [Fact]
        public void Cue_Equipped_BecomesTheActiveCue()
        {
            game.ToClub();
            // Product 1 is bought only when the player owns no cue, so the test runs for a fresh
            // player as well as one with cues.
            if (PoolRoot.Model.Inv.GetCues().Count == 0)
            {
                var transaction = WatchTransactions();
                Press("Assets.Scripts.Pool.Events.UI.ProductBuyConfirmedEvent", PoolRoot.Defs.GetGameProduct(1), Vector3.zero);
                Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "no cue bought: " + transaction());
            }
            // Any owned cue will do; the last one is taken.
            long cue = PoolRoot.Model.Inv.GetCues().Last().UserProductID;

            Press("Assets.Scripts.Pool.Events.UI.CueEquipButtonPressedEvent", cue);

            // Equipping is asserted at once, without RunUntil, so the active cue must change
            // synchronously when the event is handled.
            Assert.Equal(cue, PoolRoot.Model.Owner.ActiveCue.UserProductID);
        }

        [Fact]
        public void Cue_TooDearForTheCash_IsRefusedBeforeTheServerWithTheNotEnoughMoneyPopUp()
        {
            game.ToClub();
            GameProduct cue = PoolRoot.Defs.GetGameProduct(2);
            // This is a precondition: the owner's cash must be below the price of product 2.
            Assert.True(PoolRoot.Model.Owner.Cash < cue.GetPrice("buy").Value.Amount, "the player can pay the gold cue");
            long cash = PoolRoot.Model.Owner.Cash;
            var transaction = WatchTransactions();

            Press("Assets.Scripts.Pool.Events.UI.ProductBuyConfirmedEvent", cue, Vector3.zero);

            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<NotEnougthMoneyPopUpMediator>() != null, 5), "no not-enough-money pop-up");
            // Runs the game for a span, so a late transaction report would still show up in the
            // next assert.
            game.RunUntil(() => false, 1);
            // None means no transaction was reported at all, so the refusal happened before any
            // request reached the server.
            Assert.Equal(TransactionStateChangeEvent.State.None, transaction());
            // The cash balance must be unchanged.
            Assert.Equal(cash, PoolRoot.Model.Owner.Cash);
            // Closes the pop-up, so the club is left as it was.
            GameObject.Find("OkButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        [Fact]
        public void Stage_UnlockedFromTheStageSelection_IsBoughtAndOwned() { AsANewPlayer(nameof(StageUnlock)); }

        static void StageUnlock(GameFixture game)
        {
            PoolRoot.Observer.FireEvent(new ClubMenuTriggeredEvent(Assets.Scripts.Pool.Controller.AppFsm.ClubState.ClubMenuState.StageSelectionPvP));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<StageSelectionMediator>() != null, 10), "no stage selection");
            var selection = UnityEngine.Object.FindObjectOfType<StageSelectionMediator>();
            // Presses Next until the selected stage has an unlock product. Bounding by the stage
            // count stops the loop after at most one full pass.
            for (int i = 0; i < selection.Stages.Length && selection.SelectedStage.UnlockProduct() == null; i++)
            {
                GameObject.Find("NextButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            }
            GameProduct unlock = selection.SelectedStage.UnlockProduct();
            // Fails when no stage in that pass is locked.
            Assert.NotNull(unlock);
            long coins = PoolRoot.Model.Owner.Coins, price = unlock.GetPrice("buy").Value.Amount;
            var transaction = WatchTransactions();
            Assert.True(game.RunUntil(() => GameObject.Find("PayUnlockButton") != null, 5), "the stage shows no unlock");

            Assert.Null(MatchTests.Shown("PlayButton", "StageSelection")); // a locked stage can't be played

            GameObject.Find("PayUnlockButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "the unlock ended " + transaction());
            // The unlock is owned as a system product under the unlock product's ID.
            Assert.NotNull(PoolRoot.Model.Inv.GetSystemProduct(unlock.ID));
            // The coins may arrive after the transaction report, so they are polled. For example,
            // 900 coins and a price of 300 make the test wait for 600.
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins - price, 10), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + (coins - price));
            // The Play button appears once the stage is owned.
            Assert.True(game.RunUntil(() => MatchTests.Shown("PlayButton", "StageSelection") != null, 5), "the unlocked stage can't be played");
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }

        [Fact]
        public void WheelOfFortune_WithTooFewStarsAndCash_OffersTheQuickPackageWhosePurchaseEndsUnpaid()
        {
            game.ToClub();
            PoolRoot.Observer.FireEvent(new WheelOfFortuneOpenedEvent());
            // game.State is the active state controller; the wheel is open once it is the wheel's.
            Assert.True(game.RunUntil(() => game.State is WheelOfFortuneStateCtrl, 10), "the wheel did not open: " + game.State);
            // The wheel's entry (the server's content) is set above the player's stars and cash.
            Minigame wheel = PoolRoot.Defs.Minigames.GetMinigame(MinigameTypes.WheelOfFortune);
            // The private fields are reached by name, so renaming them in Minigame makes GetField
            // give null and the test fail.
            FieldInfo stars = typeof(Minigame).GetField("entryStars", BindingFlags.Instance | BindingFlags.NonPublic), cash = typeof(Minigame).GetField("entryHC", BindingFlags.Instance | BindingFlags.NonPublic);
            // The original entry values are kept as boxed objects, so the finally block can put
            // them back as they were.
            object entryStars = stars.GetValue(wheel), entryCash = cash.GetValue(wheel);
            // The entry is set one above what the player has: 4 stars and 30 cash make an entry of
            // 5 stars and 31 cash, so neither can pay.
            stars.SetValue(wheel, PoolRoot.Model.Owner.Stars + 1);
            // The value is cast to int. SetValue needs the field's exact type, and a boxed long
            // would make it throw ArgumentException.
            cash.SetValue(wheel, (int)PoolRoot.Model.Owner.Cash + 1);
            try
            {
                long owned = PoolRoot.Model.Owner.Cash;
                var transaction = WatchTransactions();
                // Starting the spin with an entry the player can't pay is what brings up the
                // offer.
                PoolRoot.Observer.FireEvent(new WheelOfFortuneSpinningStartedEvent());

                NotEnougthMoneyComplexPopUpMediator offer = null;
                // The mediator must be both found and initialised before its buttons are searched.
                Assert.True(game.RunUntil(() => (offer = UnityEngine.Object.FindObjectOfType<NotEnougthMoneyComplexPopUpMediator>()) != null && offer.Inited, 5), "no quick package offered");
                // Single throws unless the offer has exactly one button named ShopButton.
                offer.UI.GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == "ShopButton").onClick.Invoke();
                // Like other real-money purchases, the quick package is expected to end Failed.
                Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Failed, 20), "the quick package's purchase ended " + transaction());
                Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<WheelOfFortuneUIMediator>() != null, 10), "the wheel is not ready again");
                // The failed purchase must leave the cash unchanged.
                Assert.Equal(owned, PoolRoot.Model.Owner.Cash);
            }
            finally
            {
                // The restore runs even when an assert fails, so the raised entry doesn't carry
                // into later tests on the shared definitions.
                stars.SetValue(wheel, entryStars);
                cash.SetValue(wheel, entryCash);
            }
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 10), "the wheel was not left: " + game.State);
        }

        [Fact]
        public void Cards_ChosenInTheMinigamesBar_TurnThePickedCardWhosePrizeReachesTheBalance()
        {
            game.ToClub();
            PoolRoot.Observer.FireEvent(new WheelOfFortuneOpenedEvent());
            Assert.True(game.RunUntil(() => game.State is WheelOfFortuneStateCtrl, 10), "the wheel did not open: " + game.State);
            // Errors logged before this point are skipped in the final check.
            int errors = game.Errors.Count;

            Click("ButtonCards");
            Assert.True(game.RunUntil(() => game.State is CardStateCtrl, 10), "the cards did not open: " + game.State);

            // Once shuffled, a card's back is pressed: the entry is paid (stars, else cash), and the server's won slot is the
            // prize the card turns to show, paid to the balance.
            Minigame cards = PoolRoot.Defs.Minigames.GetMinigame(MinigameTypes.Cards);
            // This mirrors the payment rule: stars when the player has enough of them, cash
            // otherwise.
            bool stars = PoolRoot.Model.Owner.Stars >= cards.EntryStars;
            Assert.True(stars || PoolRoot.Model.Owner.Cash >= cards.EntryHC, "the player can't pay the cards");
            // This is the cash expected after the entry is paid. For example, 100 cash and an
            // entry of 10 paid in cash expect 90, before any cash prize.
            long coins = PoolRoot.Model.Owner.Coins, cash = PoolRoot.Model.Owner.Cash - (stars ? 0 : cards.EntryHC);
            // -1 marks that no slot has been won yet, since WinningSlot is an index from 0.
            int won = -1;
            Action<MinigameWinSlotAssignedEvent> onWon = e => won = e.WinningSlot;
            PoolRoot.Observer.AddListener(onWon);
            UnityEngine.UI.Button back = null;
            // The back of one card, named BackSideButton2, is used; it appears once the cards are
            // shuffled.
            Assert.True(game.RunUntil(() => (back = MatchTests.Shown("BackSideButton2")) != null, 10), "no card to pick: " + string.Join(" | ", game.Errors.Skip(errors)));

            back.onClick.Invoke();

            try { Assert.True(game.RunUntil(() => won >= 0, 20), "no card won"); }
            finally { PoolRoot.Observer.RemoveListener(onWon); }
            // The won slot indexes the minigame's slots, which give the prize's currency and
            // amount.
            Money prize = cards.Slots()[won];
            // The card is the button's parent, and its art and amount texts are looked up under
            // it.
            Transform card = back.transform.parent;
            Assert.True(card.Find("CardArt").GetComponent<Animator>().GetBool("Show"), "the card did not turn");
            // The card shows the art and amount of its prize's currency and hides the other's.
            bool coinsPrize = prize.Currency == CurrencyType.Coins;
            // Exactly one of the two currency groups is active, and it is the one of the prize's
            // currency.
            Assert.Equal(new[] { coinsPrize, !coinsPrize }, new[] { card.Find("CardArt/Coins").gameObject.activeSelf, card.Find("CardArt/Cash").gameObject.activeSelf });
            Assert.Equal(prize.Amount.ToString(), card.Find(coinsPrize ? "CardArt/Coins/TextCoinsAmount" : "CardArt/Cash/TextCashAmount").GetComponent<UnityEngine.UI.Text>().text);
            // Only the prize's currency grows. For example, 500 coins and 90 cash with a 200 coins
            // prize expect 700 coins and 90 cash.
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins + (prize.Currency == CurrencyType.Coins ? prize.Amount : 0)
                && PoolRoot.Model.Owner.Cash == cash + (prize.Currency == CurrencyType.Cash ? prize.Amount : 0), 10),
                "coins " + PoolRoot.Model.Owner.Coins + ", cash " + PoolRoot.Model.Owner.Cash + " for " + prize.Amount + " " + prize.Currency);
            // The pick must log no errors at all from the opening of the cards onward.
            Assert.Empty(game.Errors.Skip(errors));
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 10), "the cards were not left: " + game.State);
        }

        [Fact]
        public void DailyChallenge_AskedForAtLogin_ArrivesFromTheServer()
        {
            game.ToClub();

            Assert.True(game.RunUntil(() => PoolRoot.Model.DailyChallenge != null, 10), "no daily challenge");
            // A challenge that has just arrived must still have time left.
            Assert.True(PoolRoot.Model.DailyChallenge.RemainingTime().TotalSeconds > 0);

            // The left bar's challenge button shows it: a row for each of its tasks, or its finished state once done.
            UnityEngine.Object.FindObjectOfType<LeftBarMediator>().View.ChallengeButton.onClick.Invoke();
            // Mediators are counted by type name and only once initialised, so the type names need
            // not be referenced here.
            Func<string, int> shown = type => UnityEngine.Object.FindObjectsOfType<BaseMediator>().Count(t => t.GetType().Name == type && t.Inited);
            // A challenge still in progress shows one task row per task; a finished one shows
            // FinishedGroup instead.
            Assert.True(game.RunUntil(() => shown("DailyChallengePopUpMediator") == 1
                && (shown("DailyChallengeTaskMediator") == PoolRoot.Model.DailyChallenge.Tasks.Count || GameObject.Find("FinishedGroup") != null), 10), "the challenge pop-up shows no tasks");
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Assert.True(game.RunUntil(() => shown("DailyChallengePopUpMediator") == 0, 10), "the challenge pop-up stayed");
        }

        [Fact]
        public void DailyChallenge_WhoseDayHasEnded_IsAskedForAgainWhileTheLeftBarWaitsForIt()
        {
            game.ToClub();
            Assert.True(game.RunUntil(() => PoolRoot.Model.DailyChallenge != null, 10), "no daily challenge");
            // Requests are counted from the server's log lines, so the new request is told apart
            // from those made before.
            Func<int> asked = () => game.ServerLines.Count(l => l.StartsWith("Gamble.RequestDailyChallengeUpdate"));
            int before = asked();
            // The day's challenge has ended (as for a club opened after midnight): the left bar's countdown has nothing left.
            typeof(Drarorel.Multiplayer.DailyChallenges.DailyChallengeProgress).GetField("nextStart", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(PoolRoot.Model.DailyChallenge, DateTime.UtcNow.AddSeconds(-5));
            // The update event carries the stale challenge, as if it had just arrived.
            Press("Assets.Scripts.Pool.Events.DailyChallange.DailyChallengeUpdateEvent", PoolRoot.Model.DailyChallenge);

            // The club asks the server for the next day's challenge; the left bar's countdown ends each tick until it comes.
            Assert.True(game.RunUntil(() => asked() > before && PoolRoot.Model.DailyChallenge.RemainingTime().TotalSeconds > 60, 20), "the next challenge was not asked for");
            // The game must stay in the club throughout.
            Assert.IsType<ClubStateCtrl>(game.State);
        }

        [Fact]
        public void FreeCoins_CollectedWithTheTopBarButton_ReachTheBalance_ThenTheButtonShowsTheTimeToTheNextOnes()
        {
            game.ToClub();
            Assert.True(game.RunUntil(() => PoolRoot.Model.FreeCoinsState != null, 10), "no free coins state");
            // The server fills every place for a player who hasn't collected within its refill time.
            Assert.True(PoolRoot.Model.FreeCoinsState.IsFull, "the free coins were collected before");
            // The full button shows the amount waiting, as the server's state gives it; the collect brings it to the balance.
            long waiting = PoolRoot.Model.FreeCoinsState.NextAmount;
            long coins = PoolRoot.Model.Owner.Coins;
            // FindObjectOfType gives the first button of that type found; the test expects only
            // one.
            var button = UnityEngine.Object.FindObjectOfType<Assets.Scripts.Pool.View.FreeCoin.AttractivityButton>();

            button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            // waiting > 0 is checked first, so with nothing waiting the assert fails without
            // polling. For example, 1000 coins with 150 waiting expect 1150.
            Assert.True(waiting > 0 && game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins + waiting, 20), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + coins + " + " + waiting);
            // A full state the club asked for before the collect may arrive after its answer; the club asks again about every ten seconds while full.
            Assert.True(game.RunUntil(() => !PoolRoot.Model.FreeCoinsState.IsFull, 25), "the free coins are still full");
            // Once the slider has drained, a press shows the time until the next coins instead.
            game.RunUntil(() => false, 3);
            // A second press on the drained button shows the info bubble.
            button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // The empty text must be shown and the full text hidden.
            Assert.True(button.transform.Find("BubbleInfoCoins/TextInfoCoinsEmpty1").gameObject.activeSelf, "no time to the next coins shown");
            Assert.False(button.transform.Find("BubbleInfoCoins/TextInfoCoinsFull1").gameObject.activeSelf);
        }

        /// <summary>
        /// The shared player may be at the top level, with no next level to reach, so this runs as
        /// a new player.
        /// </summary>
        [Fact]
        public void XpChange_WithANewLevelPushedByTheServer_OpensTheLevelUpPopUp() { AsANewPlayer(nameof(XpChange)); }

        static void XpChange(GameFixture game)
        {
            int level = PoolRoot.Model.Owner.Level;
            // Level is set one above the current level, so the push carries a new level along with
            // 50 XP.
            var data = new Drarorel.Multiplayer.Events.XPChangeEventData { XPDelta = 50, Level = level + 1 };

            // The consumer of the server's XPChange push (DrarorelPlatformContext routes it there).
            new Assets.Scripts.Pool.Service.DrarorelPlatform.DrarorelPlatformEventConsumer().OnXpChange(data);

            LevelUpPopUpMediator popUp = null;
            Assert.True(game.RunUntil(() => (popUp = UnityEngine.Object.FindObjectOfType<LevelUpPopUpMediator>()) != null, 10), "no level-up pop-up");
            // The owner's level must already match the pushed one once the pop-up is found.
            Assert.Equal(level + 1, PoolRoot.Model.Owner.Level);
            Assert.True(game.RunUntil(() => popUp.View.LevelUpCaption.activeSelf, 10), "the level-up was not shown: " + string.Join(" | ", game.Errors.Where(x => x.Contains("LevelUp"))));
            Assert.DoesNotContain(game.Errors, x => x.Contains("LevelUp"));
            // The new level's reward comes first (claimed with its button, or by itself on a new rank); the check of what it unlocks after it.
            Assert.Null(MatchTests.Shown("ButtonCheckProducts", "LevelUpPopUp"));
            // ThroughTheProgress serves as the condition, so each poll clicks whichever step is
            // shown until the pop-up is gone.
            Assert.True(game.RunUntil(ThroughTheProgress, 20), "the pop-up stayed");
            // Then the cues the new level unlocks, and back to the club.
            Assert.True(game.RunUntil(() => GameObject.Find("CuePanelPrefab(Clone)") != null, 10), "no unlocked cues: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Unlock"))));
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            // Then the collectibles it unlocks, each on an item panel, and back to the club.
            string unlocked = PoolRoot.Defs.Collectibles.GetAllItems().First(x => x.Level == level + 1).Name;
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Drarorel.ClientSDK.Localization.LocalizableText>().Any(t => t.name == "TextItemName" && t.text == unlocked), 10),
                "no unlocked collectibles: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Unlock") || x.Contains("ItemPanel"))));
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }

        [Fact]
        public void ShopScreens_OpenedFromTheClubButtons_ShowTheirTabsItems()
        {
            game.ToClub();
            Assert.True(game.RunUntil(() => PoolRoot.Defs.CoinsPackages.GetAllItems().Count > 0, 20), "no coins packages");

            Click("ShopButton");

            // The expected item counts come from the package definitions, one shown item per
            // package.
            int coins = PoolRoot.Defs.CoinsPackages.GetAllItems().Count, cash = PoolRoot.Defs.CashPackages.GetAllItems().Count;
            Func<int> items = () => UnityEngine.Object.FindObjectsOfType<CurrencyShopItemMediator>().Count(x => x.Inited);
            // The coins tab is shown first and must show one initialised item per coins package.
            Assert.True(game.RunUntil(() => items() == coins, 10), "coins items " + items() + " of " + coins + ": " + string.Join(" | ", game.Errors.Where(x => x.Contains("Shop"))));
            // Setting the toggle switches the tab as a press would.
            GameObject.Find("ButtonCash").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CurrencyShopPopUpMediator>().CurrentTab == CurrencyShopPopUpMediator.ShopTab.Cash
                && items() == cash, 10), "cash items " + items() + " of " + cash);
            Click("ButtonBack");

            // The cues button opens the cue shop; the premium tab offers the cues of its category the player doesn't own, a cue above
            // the player's level locked, without a buy button.
            Cue gold = PoolRoot.Defs.Cues.GetItemById(2);
            // The private level field is patched so that product 2 sits above the player's level.
            FieldInfo level = typeof(Cue).GetField("level", BindingFlags.Instance | BindingFlags.NonPublic);
            object was = level.GetValue(gold);
            // Convert.ChangeType turns the value into the field's own type, so SetValue gets the
            // exact type whatever integer type it is. For example, level 7 sets 8.
            level.SetValue(gold, Convert.ChangeType(PoolRoot.Model.Owner.Level + 1, level.FieldType));
            int errors = game.Errors.Count;
            try
            {
                Click("CuesButton");
                Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CuesPopUpMediator>() != null, 10), "no cues pop-up");
                GameObject.Find("ButtonPremium").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                UnityEngine.UI.Text name = null;
                // The cue's row is found by its name text among all Text components.
                Assert.True(game.RunUntil(() => (name = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().FirstOrDefault(t => t.name == "CueNameText" && t.text == gold.Name)) != null, 10),
                    "the gold cue is not offered: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Cue"))));
                // The row has its buy button, but it is not active in the hierarchy, so a locked
                // cue can't be bought.
                Assert.False(name.transform.parent.GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == "ButtonBuy").gameObject.activeInHierarchy);
                Assert.Empty(game.Errors.Skip(errors));
            }
            finally { level.SetValue(gold, was); }
            Click("ButtonBack");
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CuesPopUpMediator>() == null, 10), "the cues pop-up stayed");
        }

        [Fact]
        public void Cues_SoldAndCombined_LeaveTheInventoryThroughTheServerAndTheSaleIsPaid()
        {
            game.ToClub();
            GameProduct junior = PoolRoot.Defs.GetGameProduct(3);
            // Spare means owned and not active. The function recounts on every call, so it follows
            // purchases and sales.
            Func<List<Cue>> spare = () => PoolRoot.Model.Inv.GetCues().Where(c => c.UserProductID != PoolRoot.Model.Owner.ActiveCueID).ToList();
            // Junior cues are bought until there are at least two spares. After each purchase the
            // new cue's case is closed with Back.
            while (spare().Count < 2)
            {
                var transaction = WatchTransactions();
                Press("Assets.Scripts.Pool.Events.UI.ProductBuyConfirmedEvent", junior, Vector3.zero);
                Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "no cue bought: " + transaction());
                Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            }
            Cue sold = spare()[0], source = spare()[1];
            // The refund is the sell price of the sold cue's product. ID names the product, while
            // UserProductID names the owned copy.
            long coins = PoolRoot.Model.Owner.Coins, refund = PoolRoot.Defs.GetGameProduct(sold.ID).GetPrice("sell").Value.Amount;
            long removed = -1;
            Action<CueRemovedEvent> onRemoved = e => removed = e.cueID;
            PoolRoot.Observer.AddListener(onRemoved);

            // The sale is queued as a command directly, without going through the UI.
            PoolRoot.CmdQueue.Add(new SellCueCmd(sold.UserProductID));

            // The removal must name the owned copy, and the refund must reach the balance. For
            // example, 800 coins and a refund of 50 expect 850.
            Assert.True(game.RunUntil(() => removed == sold.UserProductID && PoolRoot.Model.Owner.Coins == coins + refund, 20),
                "removed " + removed + ", coins " + PoolRoot.Model.Owner.Coins + " expected " + (coins + refund));
            Assert.Null(PoolRoot.Model.Inv.GetCue(sold.UserProductID));
            // The listener is removed so it doesn't outlive the test.
            PoolRoot.Observer.RemoveListener(onRemoved);

            // The other spare cue is combined into the active one, which comes back improved.
            CombineCuesCompletedEvent combined = null;
            Action<CombineCuesCompletedEvent> onCombined = e => combined = e;
            PoolRoot.Observer.AddListener(onCombined);

            // The second spare cue is the source of the combine.
            PoolRoot.CmdQueue.Add(new CombineCuesCmd(source.UserProductID));

            Assert.True(game.RunUntil(() => combined != null, 20), "no combined cue");
            PoolRoot.Observer.RemoveListener(onCombined);
            // The improved cue keeps the active cue's owned ID.
            Assert.Equal(PoolRoot.Model.Owner.ActiveCueID, combined.newCue.UserProductID);
            // The source cue is consumed by the combine.
            Assert.Null(PoolRoot.Model.Inv.GetCue(source.UserProductID));
        }

        [Fact]
        public void CuePackage_Bought_ChargesItsPriceAndOneOfItsCuesJoinsTheInventory()
        {
            game.ToClub();
            // The first cue package defined is used.
            CuePackage package = PoolRoot.Defs.CuePackages.GetAllItems()[0];
            long coins = PoolRoot.Model.Owner.Coins, price = package.GetPrice("buy").Value.Amount;
            int cues = PoolRoot.Model.Inv.GetCues().Count;
            Cue added = null;
            Action<CueAddedEvent> onAdded = e => added = e.NewCue;
            PoolRoot.Observer.AddListener(onAdded);

            PoolRoot.CmdQueue.Add(new BuyCuePackageCmd(package));

            // Both the added cue and the charge must arrive. For example, 1200 coins and a price
            // of 400 expect 800.
            Assert.True(game.RunUntil(() => added != null && PoolRoot.Model.Owner.Coins == coins - price, 20),
                "cue " + added + ", coins " + PoolRoot.Model.Owner.Coins + " expected " + (coins - price) + ": " + string.Join(" | ", game.Errors.Where(x => x.Contains("Cue"))));
            PoolRoot.Observer.RemoveListener(onAdded);
            // The cue received must be one of the products the package can give.
            Assert.Contains(package.CueChances, c => c.ProductID == added.ID);
            // One package adds exactly one cue.
            Assert.Equal(cues + 1, PoolRoot.Model.Inv.GetCues().Count);
        }

        [Fact]
        public void Avatar_BoughtInTheAvatarShopThenAnotherChosen_BecomesTheCharacter()
        {
            game.ToClub();
            int errors = game.Errors.Count;
            // The profile is opened through the club's menu event rather than a button.
            PoolRoot.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.UserProfile));
            Assert.True(game.RunUntil(() => GameObject.Find("ButtonSetCharacter") != null, 10), "no profile");
            Click("ButtonSetCharacter");
            Func<AvatarShopItemMediator[]> items = () => UnityEngine.Object.FindObjectsOfType<AvatarShopItemMediator>();
            // Waits for at least one avatar offered for coins.
            Assert.True(game.RunUntil(() => items().Any(x => x.ItemState == AvatarShopItemState.BuyForCoins), 10),
                "no avatar for coins: " + string.Join(",", items().Select(x => x.ItemState)) + " " + string.Join(" | ", game.Errors.Where(x => x.Contains("Avatar"))));
            // Avatar 10 is the one the test expects to be bought, and the check after the purchase
            // confirms it.
            Drarorel.Multiplayer.Products.Avatar casual = PoolRoot.Defs.Avatars.GetItemById(10);
            long coins = PoolRoot.Model.Owner.Coins, price = casual.GetPrice("buy").Value.Amount;
            var transaction = WatchTransactions();

            // The first avatar for coins is bought; its confirmation is answered with ShopButton.
            items().First(x => x.ItemState == AvatarShopItemState.BuyForCoins).View.ButtonBuySC.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(game.RunUntil(() => GameObject.Find("ShopButton") != null, 5), "no purchase confirmation");
            Click("ShopButton");

            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "the purchase ended " + transaction());
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins - price, 10), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + (coins - price));
            // The bought avatar must be worn at once.
            Assert.True(casual.ProfileEquals(PoolRoot.Model.Owner.GameAvatar), "the bought avatar is not worn");

            // The free one is chosen back: it becomes the character.
            Assert.True(game.RunUntil(() => items().Any(x => x.ItemState == AvatarShopItemState.Free), 10), "no free avatar: " + string.Join(",", items().Select(x => x.ItemState)));
            items().First(x => x.ItemState == AvatarShopItemState.Free).View.ButtonSelect.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // Choosing the free avatar 12 takes effect synchronously; it is asserted without
            // waiting.
            Assert.True(PoolRoot.Defs.Avatars.GetItemById(12).ProfileEquals(PoolRoot.Model.Owner.GameAvatar), "the chosen avatar is not worn");
            Assert.DoesNotContain(game.Errors.Skip(errors), x => x.Contains("Avatar")); // the shop's avatars were shown
            // Two backs: one leaves the avatar shop, the other the profile.
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }

        [Fact]
        public void Collectible_BoughtInTheCollectionsShop_ShowsItsDetailAndRaisesTheAttractivity()
        {
            game.ToClub();
            int errors = game.Errors.Count;
            Click("CollectiblesButton");
            // Collectible 20 is the item the test expects to be bought.
            Collectible cup = PoolRoot.Defs.Collectibles.GetItemById(20);
            // Waits for at least one collectible offered for sale.
            Assert.True(game.RunUntil(() => GameObject.Find("ButtonBuy") != null, 10), "no collectible on sale: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Collect") || x.Contains("ItemPanel"))));
            long coins = PoolRoot.Model.Owner.Coins, attractivity = PoolRoot.Model.Owner.Attractivity, price = cup.GetPrice("buy").Value.Amount;
            var transaction = WatchTransactions();

            Click("ButtonBuy");
            Assert.True(game.RunUntil(() => GameObject.Find("ShopButton") != null, 5), "no purchase confirmation");
            Click("ShopButton");

            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "the purchase ended " + transaction());
            Assert.NotNull(PoolRoot.Model.Inv.GetCollectible(cup.ID));
            // Both the price and the attractivity must show. For example, 1000 coins, attractivity
            // 40, a price of 300 and a cup worth 5 expect 700 and 45.
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins - price && PoolRoot.Model.Owner.Attractivity == attractivity + cup.Attractivity, 10),
                "coins " + PoolRoot.Model.Owner.Coins + ", attractivity " + PoolRoot.Model.Owner.Attractivity);
            // The bought item's detail, then back to the club.
            Assert.True(game.RunUntil(() => GameObject.Find("TextClubValue") != null, 10), "no item detail");
            // The detail must name the bought item.
            Assert.Equal(cup.Name, GameObject.Find("TextName").GetComponent<Drarorel.ClientSDK.Localization.LocalizableText>().text);
            Click("BackButton");
            Assert.True(game.RunUntil(() => GameObject.Find("TextClubValue") == null, 10), "the item detail stayed");
            // Any exception logged here fails the test, including those from building the
            // previews.
            Assert.DoesNotContain(game.Errors.Skip(errors), x => x.Contains("Exception")); // the shop's and the detail's previews were shown
        }

        [Fact]
        public void RankBenefits_AskedForInTheProfile_ShowEveryRank()
        {
            game.ToClub();
            PoolRoot.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.UserProfile));
            Assert.True(game.RunUntil(() => GameObject.Find("ButtonBenefits") != null, 10), "no profile");

            Click("ButtonBenefits");

            // One panel is expected per rank in the XP definitions.
            int ranks = PoolRoot.Defs.XpValues.Ranks.Count();
            // Views are counted by type name, so the panel type need not be referenced.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Common.View.Mediators.View>().Count(v => v.GetType().Name == "RankPanelView") == ranks, 10),
                "rank panels: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Rank") || x.Contains("Benefit"))));
            Click("BackButton");
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }

        [Fact]
        public void Offer_PushedByTheServerAtLogIn_IsShownAndItsButtonLeadsToTheCueShop()
        {
            game.ToClub();
            // The one the server pushed at log-in was shown on the first arrival (ToClub closed it).
            Assert.Equal("A cue to start with", game.Offer);
            // The same offer again, through the consumer of the server's push: its button goes where the offer says.
            var parser = new Drarorel.Serialization.Json.JsonParser();
            parser.Deserialize(0, "{\"id\":1,\"k\":\"junior_cue_offer\",\"t\":\"A cue to start with\",\"m\":\"\",\"km\":\"\",\"p\":\"\",\"ba\":1,"
                + "\"bad\":{\"target\":\"CuesStandard\"},\"bt\":\"Show me\"}");
            // The consumer is called directly, as the platform would call it when the server
            // pushes an offer.
            new Assets.Scripts.Pool.Service.DrarorelPlatform.DrarorelPlatformEventConsumer().OnScreenOfferTriggered(parser.To<Drarorel.Multiplayer.Events.OfferScreenEventData>());
            Assert.True(game.RunUntil(() => GameObject.Find("ActionButton") != null, 10), "no offer screen: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Offer"))));

            Click("ActionButton");

            // The offer's target must open the cue shop.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CuesPopUpMediator>() != null, 10), "no cue shop");
            // The offer screen must be gone once its button has been used.
            Assert.Null(GameObject.Find("ActionButton"));
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }

        [Fact]
        public void OfferWall_WithNoAdToShow_AnswersTheTryLaterDialog()
        {
            game.ToClub();
            // The offer-wall tab is opened through the club's menu event.
            PoolRoot.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.TrialPayShop));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<TrialPayShopItemMediator>() != null, 10), "no offer-wall tab");

            UnityEngine.Object.FindObjectOfType<TrialPayShopItemMediator>().View.ActionButton.onClick.Invoke();

            // The dialog is recognised by its button b1b1, which the test then clicks.
            Assert.True(game.RunUntil(() => GameObject.Find("b1b1") != null, 10), "no try-later dialog");
            Click("b1b1");
            // Once the dialog is answered, the offer wall's action button must be usable again.
            Assert.True(UnityEngine.Object.FindObjectOfType<TrialPayShopItemMediator>().View.ActionButton.interactable);
            Click("ButtonBack");
        }

        /// <summary>Equips the junior cue (its stats wear; bought first if there is none) and gives up a bot match on the first
        /// stage: the server wears the active cue after it. Ends on the after-match screen; returns the cue worn before.</summary>
        long WearTheJuniorCueInAMatch()
        {
            // The active cue is remembered, so the caller can equip it again after the match.
            long previous = PoolRoot.Model.Owner.ActiveCueID;
            // Product 3 is bought only when none is owned. The case it opens is then closed with
            // Back.
            if (!PoolRoot.Model.Inv.GetCues().Any(c => c.ID == 3))
            {
                var bought = WatchTransactions();
                Press("Assets.Scripts.Pool.Events.UI.ProductBuyConfirmedEvent", PoolRoot.Defs.GetGameProduct(3), Vector3.zero);
                Assert.True(game.RunUntil(() => bought() == TransactionStateChangeEvent.State.Successful, 20), "no cue bought: " + bought());
                Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            }
            // Equips the first owned copy of product 3.
            Press("Assets.Scripts.Pool.Events.UI.CueEquipButtonPressedEvent", PoolRoot.Model.Inv.GetCues().First(c => c.ID == 3).UserProductID);

            PoolRoot.Observer.FireEvent(new Assets.Scripts.Pool.Events.PreMatch.StageBetPaidEvent(1, Assets.Scripts.Pool.Controller.AppFsm.PreMatchState.PreMatchOpponentType.Random));
            // The match is running once its menu button is shown.
            Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonMenu") != null, 60), "no match started: " + game.State);
            MatchTests.GiveUp(game);
            return previous;
        }

        /// <summary>A step of the player through the club's progress pop-up, if shown: a new level's reward claimed (a new rank claims it
        /// itself), then what the level unlocks checked or, with nothing unlocked, "let's play more", whose stage selection back leaves.
        /// True once the pop-up and that stage selection are gone.</summary>
        internal static bool ThroughTheProgress()
        {
            // Each call clicks whichever of the three steps is shown; ?. skips the ones that are
            // not. Called on every poll, it moves one screen further each time.
            foreach (string name in new[] { "ButtonGetReward", "ButtonCheckProducts", "ButtonLetsPlayMore" }) MatchTests.Shown(name, "LevelUpPopUp")?.onClick.Invoke();
            // "Let's play more" opens the stage selection, whose back button leads back to the club.
            MatchTests.Shown("BackButton", "StageSelection")?.onClick.Invoke();
            return UnityEngine.Object.FindObjectOfType<LevelUpPopUpMediator>() == null && UnityEngine.Object.FindObjectOfType<StageSelectionMediator>() == null;
        }

        /// <summary>Back to the club through the after-match exit, the progress pop-up and, on a new level, what it unlocks.</summary>
        void LeaveTheAfterMatch()
        {
            // The exit of the after-match screen must appear first.
            Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonExit") != null, 20), "no after-match exit: " + game.State);
            MatchTests.Shown("ButtonExit").onClick.Invoke();
            // The progress pop-up must appear before it can be stepped through.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpPopUpMediator>() != null, 30), "no progress shown: " + game.State);
            Assert.True(game.RunUntil(ThroughTheProgress, 30), "the progress pop-up stayed: " + game.State);
            string[] unlocked = { "UnlockCuesPopUp", "UnlockItemsPopUp" };
            Assert.True(game.RunUntil(() =>
            {
                // Backs out of any unlock pop-up on each poll. The club is back once its cues
                // button can be found.
                foreach (string view in unlocked) MatchTests.Shown("BackButton", view)?.onClick.Invoke();
                return GameObject.Find("CuesButton") != null;
            }, 10), "the club's menu is not back: " + game.State);
        }

        [Fact]
        public void Cue_WornInAMatch_IsRechargedOnTheAfterMatchScreen()
        {
            game.ToClub();
            // The cue that was active before the match is equipped again at the end.
            long previous = WearTheJuniorCueInAMatch();
            try
            {
                // The server wears the cue after the match, so the damage is polled for.
                Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.ActiveCue.IsDamaged(), 30), "the cue was not worn: " + game.State);
                // The recharge price is read while the cue is still damaged.
                long coins = PoolRoot.Model.Owner.Coins, price = PoolRoot.Model.Owner.ActiveCue.GetRechargePrice();
                Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonRepair", "AfterMatch") != null, 20), "no repair on the after-match screen");
                var transaction = WatchTransactions();

                MatchTests.Shown("ButtonRepair", "AfterMatch").onClick.Invoke();

                // The recharge is a transaction and is expected to succeed.
                Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "the recharge ended " + transaction());
                // The balance must drop by the recharge price read before.
                Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins - price, 10), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + (coins - price));
                Assert.False(PoolRoot.Model.Owner.ActiveCue.IsDamaged());
            }
            finally { LeaveTheAfterMatch(); }
            Press("Assets.Scripts.Pool.Events.UI.CueEquipButtonPressedEvent", previous);
        }

        [Fact]
        public void Cue_WornInAMatch_IsRechargedFromTheOwnedCuesForItsWear()
        {
            game.ToClub();
            long previous = WearTheJuniorCueInAMatch();
            // The after-match screens are left even when the wear check fails.
            try { Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.ActiveCue.IsDamaged(), 30), "the cue was not worn: " + game.State); }
            finally { LeaveTheAfterMatch(); }

            // The cues button leads to the owned cues while the active cue is worn; its repair button pays the wear.
            Click("CuesButton");
            long coins = PoolRoot.Model.Owner.Coins, price = PoolRoot.Model.Owner.ActiveCue.GetRechargePrice();
            // A worn cue must cost something to recharge.
            Assert.True(price > 0);
            Assert.True(game.RunUntil(() => MatchTests.Shown("ButtonRepair") != null, 10), "no repair button");
            var transaction = WatchTransactions();

            MatchTests.Shown("ButtonRepair").onClick.Invoke();

            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "the recharge ended " + transaction());
            // The balance must drop by exactly the recharge price.
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins - price, 10), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + (coins - price));
            Assert.False(PoolRoot.Model.Owner.ActiveCue.IsDamaged());
            // Puts the earlier cue back, then leaves the owned cues.
            Press("Assets.Scripts.Pool.Events.UI.CueEquipButtonPressedEvent", previous);
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }
    }
}
