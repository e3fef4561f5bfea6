using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortuneState;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.WheelOfFortune;
using Assets.Scripts.Pool.View.PopUps.LevelUpPopUp;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Games;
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
        readonly GameFixture game;

        public ClubJobsTests(GameFixture game) { this.game = game; }

        /// <summary>Fires a view's event as its button does (the game's view events are internal to it).</summary>
        static void Press(string eventType, params object[] args)
        {
            Type type = typeof(ClubStateCtrl).Assembly.GetType(eventType, true);
            object e = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            typeof(IGlobalObserver).GetMethod("FireEvent").MakeGenericMethod(type).Invoke(PoolRoot.Observer, new[] { e });
        }

        /// <summary>The last transaction state the game reports from now on.</summary>
        static Func<TransactionStateChangeEvent.State> WatchTransactions()
        {
            var last = TransactionStateChangeEvent.State.None;
            Action<TransactionStateChangeEvent> watch = e => last = e.state;
            PoolRoot.Observer.AddListener(watch);
            return () => last;
        }

        [Fact]
        public void StoreCatalogue_FillsTheCurrencyShopsFromTheStoreProvider()
        {
            game.ToClub();

            Assert.True(game.RunUntil(() => PoolRoot.Defs.CoinsPackages.GetAllItems().Count > 0 && PoolRoot.Defs.CashPackages.GetAllItems().Count > 0, 20),
                "no store packages: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Store"))));
            Assert.DoesNotContain(game.Errors, x => x.Contains("OnGetStoreProducts"));
        }

        [Fact]
        public void CurrencyPackage_BoughtWithRealMoney_IsRefusedAsUnpaidAndNothingIsCredited()
        {
            game.ToClub();
            Assert.True(game.RunUntil(() => PoolRoot.Defs.CoinsPackages.GetAllItems().Count > 0, 20), "no coins packages");
            long coins = PoolRoot.Model.Owner.Coins;
            var transaction = WatchTransactions();

            Press("Assets.Scripts.Pool.Events.UI.CurrencyPackageButtonPressedEvent", PoolRoot.Defs.CoinsPackages.GetAllItems()[0], CurrencyType.Coins);

            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Failed, 20), "the purchase ended " + transaction());
            game.RunUntil(() => false, 1);
            Assert.Equal(coins, PoolRoot.Model.Owner.Coins);
        }

        [Fact]
        public void Cue_BoughtWithCoins_ChargesThePriceAndJoinsTheInventory()
        {
            game.ToClub();
            game.RunUntil(() => false, 2);
            GameProduct cue = PoolRoot.Defs.GetGameProduct(1);
            long price = cue.GetPrice("buy").Value.Amount;
            long coins = PoolRoot.Model.Owner.Coins;
            int cues = PoolRoot.Model.Inv.GetCues().Count;
            Assert.True(coins >= price, "the new player can't afford the cue");
            var transaction = WatchTransactions();

            Press("Assets.Scripts.Pool.Events.UI.ProductBuyConfirmedEvent", cue, Vector3.zero);

            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "the purchase ended " + transaction());
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins - price, 10), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + (coins - price));
            Assert.Equal(cues + 1, PoolRoot.Model.Inv.GetCues().Count);
        }

        [Fact]
        public void Cue_Equipped_BecomesTheActiveCue()
        {
            game.ToClub();
            if (PoolRoot.Model.Inv.GetCues().Count == 0)
            {
                var transaction = WatchTransactions();
                Press("Assets.Scripts.Pool.Events.UI.ProductBuyConfirmedEvent", PoolRoot.Defs.GetGameProduct(1), Vector3.zero);
                Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "no cue bought: " + transaction());
            }
            long cue = PoolRoot.Model.Inv.GetCues().Last().UserProductID;

            Press("Assets.Scripts.Pool.Events.UI.CueEquipButtonPressedEvent", cue);

            Assert.Equal(cue, PoolRoot.Model.Owner.ActiveCue.UserProductID);
        }

        [Fact]
        public void Cue_TooDearForTheCash_IsRefusedBeforeTheServerWithTheNotEnoughMoneyPopUp()
        {
            game.ToClub();
            GameProduct cue = PoolRoot.Defs.GetGameProduct(2);
            Assert.True(PoolRoot.Model.Owner.Cash < cue.GetPrice("buy").Value.Amount, "the player can pay the gold cue");
            long cash = PoolRoot.Model.Owner.Cash;
            var transaction = WatchTransactions();

            Press("Assets.Scripts.Pool.Events.UI.ProductBuyConfirmedEvent", cue, Vector3.zero);

            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<NotEnougthMoneyPopUpMediator>() != null, 5), "no not-enough-money pop-up");
            game.RunUntil(() => false, 1);
            Assert.Equal(TransactionStateChangeEvent.State.None, transaction());
            Assert.Equal(cash, PoolRoot.Model.Owner.Cash);
            GameObject.Find("OkButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        [Fact]
        public void Stage_UnlockedFromTheStageSelection_IsBoughtAndOwned()
        {
            game.ToClub();
            PoolRoot.Observer.FireEvent(new ClubMenuTriggeredEvent(Assets.Scripts.Pool.Controller.AppFsm.ClubState.ClubMenuState.StageSelectionPvP));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<StageSelectionMediator>() != null, 10), "no stage selection");
            var selection = UnityEngine.Object.FindObjectOfType<StageSelectionMediator>();
            for (int i = 0; i < selection.Stages.Length && selection.SelectedStage.UnlockProduct() == null; i++)
            {
                GameObject.Find("NextButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            }
            GameProduct unlock = selection.SelectedStage.UnlockProduct();
            Assert.NotNull(unlock);
            long coins = PoolRoot.Model.Owner.Coins, price = unlock.GetPrice("buy").Value.Amount;
            var transaction = WatchTransactions();
            Assert.True(game.RunUntil(() => GameObject.Find("PayUnlockButton") != null, 5), "the stage shows no unlock");

            GameObject.Find("PayUnlockButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            Assert.True(game.RunUntil(() => transaction() == TransactionStateChangeEvent.State.Successful, 20), "the unlock ended " + transaction());
            Assert.NotNull(PoolRoot.Model.Inv.GetSystemProduct(unlock.ID));
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins - price, 10), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + (coins - price));
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }

        [Fact]
        public void WheelOfFortune_PaidSpin_LandsOnTheServersSlotAndItsPrizeReachesTheBalance()
        {
            game.ToClub();
            PoolRoot.Observer.FireEvent(new WheelOfFortuneOpenedEvent());
            Assert.True(game.RunUntil(() => game.State is WheelOfFortuneStateCtrl, 10), "the wheel did not open: " + game.State + "\n" + string.Join("\n", game.Errors));
            Minigame wheel = PoolRoot.Defs.Minigames.GetMinigame(MinigameTypes.WheelOfFortune);
            long coins = PoolRoot.Model.Owner.Coins, cash = PoolRoot.Model.Owner.Cash;
            // The game's rule: stars pay the entry when they reach it, else cash.
            long entryCash = PoolRoot.Model.Owner.Stars >= wheel.EntryStars ? 0 : wheel.EntryHC;
            int slot = -1;
            Action<MinigameWinSlotAssignedEvent> landed = e => slot = e.WinningSlot;
            PoolRoot.Observer.AddListener(landed);

            PoolRoot.Observer.FireEvent(new WheelOfFortuneSpinningStartedEvent());

            Assert.True(game.RunUntil(() => slot >= 0, 20), "no slot from the server");
            Money prize = wheel.Slots()[slot];
            long coinsWon = prize.Currency == CurrencyType.Coin ? prize.Amount : 0, cashWon = prize.Currency == CurrencyType.Cash ? prize.Amount : 0;
            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins + coinsWon && PoolRoot.Model.Owner.Cash == cash - entryCash + cashWon, 20),
                "coins " + PoolRoot.Model.Owner.Coins + " cash " + PoolRoot.Model.Owner.Cash + " after winning " + prize.Amount + " " + prize.Currency);
            PoolRoot.Observer.RemoveListener(landed);

            // The wheel lands (its animation's end) and the claimed prize is shown; then back to the club.
            PoolRoot.Observer.FireEvent(new WheelOfFortuneSpinningStoppedEvent());
            PoolRoot.Observer.FireEvent(new WheelOfFortuneRewardClaimFinishedEvent());
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 10), "the wheel was not left: " + game.State);
        }

        [Fact]
        public void Cards_ChosenInTheMinigamesBar_EnterTheCardsMinigame()
        {
            game.ToClub();
            PoolRoot.Observer.FireEvent(new WheelOfFortuneOpenedEvent());
            Assert.True(game.RunUntil(() => game.State is WheelOfFortuneStateCtrl, 10), "the wheel did not open: " + game.State);

            GameObject cards = GameObject.Find("ButtonCards");
            Assert.NotNull(cards);
            cards.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            Assert.True(game.RunUntil(() => game.State is CardStateCtrl, 10), "the cards did not open: " + game.State);
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
            Assert.True(game.RunUntil(() => game.State is ClubStateCtrl, 10), "the cards were not left: " + game.State);
        }

        [Fact]
        public void DailyChallenge_AskedForAtLogin_ArrivesFromTheServer()
        {
            game.ToClub();

            Assert.True(game.RunUntil(() => PoolRoot.Model.DailyChallenge != null, 10), "no daily challenge");
            Assert.True(PoolRoot.Model.DailyChallenge.RemainingTime().TotalSeconds > 0);
        }

        [Fact]
        public void FreeCoins_CollectedInTheClub_ReachTheBalance()
        {
            game.ToClub();
            Assert.True(game.RunUntil(() => PoolRoot.Model.FreeCoinsState != null, 10), "no free coins state");
            long lying = PoolRoot.Model.FreeCoinsState.CoinsOnPositions.Sum(x => (long)x.Value);
            long coins = PoolRoot.Model.Owner.Coins;

            PoolRoot.Observer.FireEvent(new Assets.Scripts.Pool.Events.CoinsWithdrawPressedEvent());

            Assert.True(game.RunUntil(() => PoolRoot.Model.Owner.Coins == coins + lying, 20), "coins " + PoolRoot.Model.Owner.Coins + ", expected " + (coins + lying));
            Assert.True(game.RunUntil(() => PoolRoot.Model.FreeCoinsState.CoinsOnPositions.Length == 0, 5), "coins still lying in the club");
        }

        [Fact]
        public void XpChange_WithANewLevelPushedByTheServer_OpensTheLevelUpPopUp()
        {
            game.ToClub();
            int level = PoolRoot.Model.Owner.Level;
            var data = new Drarorel.Multiplayer.Events.XPChangeEventData { XPDelta = 50, Level = level + 1 };

            // The consumer of the server's XPChange push (DrarorelPlatformContext routes it there).
            new Assets.Scripts.Pool.Service.DrarorelPlatform.DrarorelPlatformEventConsumer().OnXpChange(data);

            LevelUpPopUpMediator popUp = null;
            Assert.True(game.RunUntil(() => (popUp = UnityEngine.Object.FindObjectOfType<LevelUpPopUpMediator>()) != null, 10), "no level-up pop-up");
            Assert.Equal(level + 1, PoolRoot.Model.Owner.Level);
            Assert.True(game.RunUntil(() => popUp.View.LevelUpCaption.activeSelf, 10), "the level-up was not shown: " + string.Join(" | ", game.Errors.Where(x => x.Contains("LevelUp"))));
            Assert.DoesNotContain(game.Errors, x => x.Contains("LevelUp"));
            Press("Assets.Scripts.Pool.Events.AfterMatch.PlayerProgressSeenEvent");
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpPopUpMediator>() == null, 10), "the pop-up stayed");
            // Then the cues the new level unlocks, and back to the club.
            Assert.True(game.RunUntil(() => GameObject.Find("CuePanelPrefab(Clone)") != null, 10), "no unlocked cues: " + string.Join(" | ", game.Errors.Where(x => x.Contains("Unlock"))));
            Press("Assets.Scripts.Pool.Events.BackButtonPressedEvent");
        }
    }
}
