/*
 * Runs the after-match progress popup as a timed sequence. It waits for one player-progress event,
 * builds rank badges and tweens the XP bar from the old XP to the new XP. On a level-up it then
 * hands out coin and cash rewards one after the other and ends with an optional rank-up animation.
 * Each stage starts the next one through a delay or a completion callback, in this order:
 * HandlePlayerProgress, HandleXpAnimEnded, HandleClaimReward, HandleCoinsAnimationComplete,
 * HandleCashAnimationComplete and HandleRankAnimationComplete. SetXpSliderValue runs on every
 * tween step and replaces the current badge whenever the XP crosses into a new level.
 */
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.GUIs.BadgeRank;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Localization;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Products;
using Drarorel.SDK.Providers;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.LevelUpPopUp
{
    using Cue = Drarorel.Multiplayer.Products.Cue;
    public class LevelUpPopUpMediator : MediatorWithView<LevelUpPopUpView>
    {
        /// <summary>
        /// Longest XP tween in seconds; HandlePlayerProgress scales it down for small XP gains.
        /// </summary>
        [SerializeField]
        private float XpTime = 4f;

        /// <summary>
        /// Pause in seconds after the XP tween ends before HandleXpAnimEnded runs.
        /// </summary>
        [SerializeField]
        private float XPProgressAfterTime = 1f;

        /// <summary>
        /// Delay before rewards are claimed automatically; used only when the player also ranked
        /// up.
        /// </summary>
        [SerializeField]
        private float AutoCurrencyAnimTime = 1f;

        /// <summary>
        /// Used twice in the rank-up stage: once before the badge swap and once before the final
        /// buttons appear.
        /// </summary>
        [SerializeField]
        private float RankUpAnimTime = 0.5f;

        /// <summary>
        /// Time given to a badge's disappear animation before the badge is destroyed.
        /// </summary>
        [SerializeField]
        private float RankDisappearAnimTime = 1f;

        /// <summary>
        /// Upper bound in seconds for one currency transfer animation.
        /// </summary>
        [SerializeField]
        private float MaxParticleTime = 2f;

        /// <summary>
        /// Currency amount that maps to MaxParticleTime; smaller amounts get proportionally shorter
        /// transfers.
        /// </summary>
        [SerializeField]
        private float ValueOfMaxParticleTime = 100f;

        /// <summary>
        /// Set on the first claim, so the reward button and the automatic rank-up claim cannot both
        /// start the transfers.
        /// </summary>
        private bool rewardClaimed;

        /// <summary>
        /// Level shown by the current badge; SetXpSliderValue raises it as the tweened XP crosses
        /// level thresholds.
        /// </summary>
        private int currentLevel;

        private int coinsReceived;

        private int cashReceived;

        private PlayerProgressedEvent progress;

        /// <summary>
        /// Badge for the player's current level, replaced for each level crossed during the tween.
        /// </summary>
        private BadgeRankMediator oldBadge;

        /// <summary>
        /// Badge for the level that follows the current one.
        /// </summary>
        private BadgeRankMediator newBadge;

        /// <summary>
        /// Badge for the next rank; it is only created when a next rank exists.
        /// </summary>
        private BadgeRankMediator nextRankBadge;

        /// <summary>
        /// Parent for replacement current-level badges; it differs between the normal layout and
        /// the max-rank layout.
        /// </summary>
        private GameObject oldBadgeParent;

        private bool isLevelUp;

        private bool isRankUp;

        /// <summary>
        /// True when a cue or collectible unlocks within the gained levels; this switches the
        /// ending to the products view.
        /// </summary>
        private bool hasNewItems;

        private PlayerRank nextRank;

        /// <summary>
        /// Guard so the coin stage completes once, even though both the transfer callback and the
        /// fallback timer call it.
        /// </summary>
        private bool coinsTransfered;

        /// <summary>
        /// Same guard for the cash stage.
        /// </summary>
        private bool cashTransfered;

        protected override void OnInit()
        {
            base.OnInit();
            this.View.MainAnimator = base.GetComponentFromChildWithName<Animator>("LevelUpAnim");
            this.View.MainAnimator.SetTrigger("Show");
            Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.XpTransfer, 1f, false, 0f, 0f, 0);
            // Nothing is shown until this event arrives; HandlePlayerProgress does all the setup.
            Pool.Observer.AddListener<PlayerProgressedEvent>(new Action<PlayerProgressedEvent>(this.HandlePlayerProgress));
            // The normal and the max-rank benefits buttons fire the same event.
            base.AttachButtonListener(this.View.BenefitsButton.gameObject, delegate
            {
                Pool.Observer.FireEvent<BenefitsButtonPressedEvent>(new BenefitsButtonPressedEvent());
            });
            base.AttachButtonListener(this.View.BenefitsMaxButton.gameObject, delegate
            {
                Pool.Observer.FireEvent<BenefitsButtonPressedEvent>(new BenefitsButtonPressedEvent());
            });
            base.AttachButtonListener("ButtonLetsPlayMore", delegate
            {
                Pool.Observer.FireEvent<ClubMenuTriggeredEvent>(new ClubMenuTriggeredEvent(ClubMenuState.StageSelectionPvP));
            });
            // Pressing this after an automatic claim does nothing, because rewardClaimed is
            // already set.
            base.AttachButtonListener("ButtonGetReward", new Action(this.HandleClaimReward));
            base.AttachButtonListener("ButtonCheckProducts", delegate
            {
                Pool.Observer.FireEvent<PlayerProgressSeenEvent>(new PlayerProgressSeenEvent());
            });
        }

        private void HandlePlayerProgress(PlayerProgressedEvent e)
        {
            // A new delegate for the same method and instance compares equal, so this removes the
            // subscription made in OnInit; the popup reacts only to the first progress event.
            Pool.Observer.RemoveListener<PlayerProgressedEvent>(new Action<PlayerProgressedEvent>(this.HandlePlayerProgress));
            this.progress = e;
            this.hasNewItems = this.HasNewItems(e.OldLevel, e.NewLevel);
            this.isLevelUp = (e.OldLevel != e.NewLevel);
            this.isRankUp = (e.OldRank != e.NewRank);
            this.coinsReceived = e.RewardCoins;
            this.cashReceived = e.RewardCash;
            // The rank after the old rank decides the layout. With a next rank, the rank track
            // shows the current, next-level and next-rank badges. Without one, the max-rank panel
            // is used and no next-rank badge is created.
            this.nextRank = Pool.Defs.XpValues.GetNextRank(e.OldRank);
            if (this.nextRank != null)
            {
                this.oldBadgeParent = this.View.ActualRankParent;
                this.View.NextRankText.text = this.nextRank.Name;
                this.View.YourRankText.text = Pool.Defs.XpValues.GetRankById(this.progress.OldRank).Name;
                // The caption takes the localized name of the new rank, while YourRankText shows
                // the old rank.
                this.View.YourRankCaptionText.SetLocalTokenValue("0", ProviderContainer.GetText().GetText(Pool.Defs.XpValues.GetRankById(this.progress.NewRank).Name, true, null));
                this.oldBadge = Pool.UI.CreateView<BadgeRankMediator>(this.oldBadgeParent, string.Empty, false);
                this.oldBadge.SetLevel(e.OldLevel);
                this.oldBadge.SetRank(e.OldRank);
                this.newBadge = Pool.UI.CreateView<BadgeRankMediator>(this.View.NextLevelRankParent, string.Empty, false);
                this.newBadge.SetLevel(e.OldLevel + 1);
                // Shows the new rank only when the next rank is reached exactly at the next level.
                // Example: old level 4 with the next rank at level 5 gives 5 > 5 false, so NewRank
                // is used; a next rank at level 8 keeps the old rank.
                this.newBadge.SetRank((this.nextRank.Level > e.OldLevel + 1) ? e.OldRank : e.NewRank);
                this.nextRankBadge = Pool.UI.CreateView<BadgeRankMediator>(this.View.NextRankParent, string.Empty, false);
                this.nextRankBadge.SetLevel(this.nextRank.Level);
                this.nextRankBadge.SetRank(this.nextRank.ID);
            }
            else
            {
                this.oldBadgeParent = this.View.ActualRankMaxParent;
                this.oldBadge = Pool.UI.CreateView<BadgeRankMediator>(this.View.ActualRankMaxParent, string.Empty, false);
                this.oldBadge.SetLevel(e.OldLevel);
                this.oldBadge.SetRank(e.OldRank);
                this.newBadge = Pool.UI.CreateView<BadgeRankMediator>(this.View.NextLevelRankParent, string.Empty, false);
                this.newBadge.SetLevel(e.OldLevel + 1);
                this.newBadge.SetRank(e.OldRank);
                // Swaps the normal rank track and its levels-left text for the max-rank panel.
                this.View.RanksPanel.SetActive(false);
                this.View.RanksMaxPanel.SetActive(true);
                this.View.YourRankMaxText.text = Pool.Defs.XpValues.GetRankById(this.progress.OldRank).Name;
                this.View.XpMoreLevelsText.gameObject.SetActive(false);
            }
            // Starting point for the level-crossing check in SetXpSliderValue.
            this.currentLevel = this.progress.OldLevel;
            this.View.XpRewardGroup.SetActive(true);
            // Shows the state before any XP is added, so the gained-XP text starts at 0.
            this.SetXpSliderValue(this.progress.OldXp, this.progress.OldXp, this.progress.OldLevel, this.progress.OldRank);
            // A reward group with a zero amount stays hidden.
            this.View.CoinsRewardGroup.SetActive(this.coinsReceived != 0);
            this.View.CoinsText.text = this.coinsReceived.ToString();
            this.View.CashRewardGroup.SetActive(this.cashReceived != 0);
            this.View.CashText.text = this.cashReceived.ToString();
            // The tween length scales with the XP gained, clamped to 10%–100% of XpTime. Example
            // with XpTime 4: +50 XP gives 50/200 = 0.25, so 1 s; +10 XP clamps to 0.1, so 0.4 s;
            // +500 XP clamps to 1, so 4 s.
            float duration = this.XpTime * Math.Max(Math.Min((float)(this.progress.NewXp - this.progress.OldXp) / 200f, 1f), 0.1f);
            // Each tween step passes the interpolated XP, truncated to a whole number, to
            // SetXpSliderValue. The duration is given in milliseconds. When the tween ends,
            // HandleXpAnimEnded runs after XPProgressAfterTime.
            TweenerHelper.CustomUpdate(base.gameObject, delegate (float f)
            {
                this.SetXpSliderValue((long)f, this.progress.OldXp, this.progress.OldLevel, this.progress.OldRank);
            }, (float)this.progress.OldXp, (float)this.progress.NewXp, (int)(duration * 1000), delegate (object o)
            {
                base.WaitFor(this.XPProgressAfterTime, new Action(this.HandleXpAnimEnded));
            }, Easing.Linear);
        }

        /// <summary>
        /// Returns true if any cue or collectible has an unlock level in the range (oldLevel,
        /// newLevel]. Example: old 4 and new 6 count items of levels 5 and 6 but not 4; with equal
        /// levels the range is empty and the result is false.
        /// </summary>
        private bool HasNewItems(int oldLevel, int newLevel)
        {
            bool result = false;
            foreach (Cue cue in Pool.Defs.Cues.GetAllItems())
            {
                if (cue.Level > oldLevel && cue.Level <= newLevel)
                {
                    result = true;
                }
            }
            foreach (Collectible collectible in Pool.Defs.Collectibles.GetAllItems())
            {
                if (collectible.Level > oldLevel && collectible.Level <= newLevel)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Updates the XP bar, the texts and the badges for one XP value; initialXp, startingLevel
        /// and startingRankId keep their starting values across all tween steps.
        /// </summary>
        private void SetXpSliderValue(long xp, long initialXp, int startingLevel, short startingRankId)
        {
            // Compares the level for this XP with the level already shown, so each new level swaps
            // the badge only once.
            int level = Pool.Defs.XpValues.GetLevelByXp(xp).ID;
            if (level > this.currentLevel)
            {
                this.currentLevel = level;
                // The old badge is kept in a local so that the delayed destroy removes this badge
                // and not the replacement assigned below.
                BadgeRankMediator badgeToDestroy = this.oldBadge;
                this.WaitFor(this.RankDisappearAnimTime, delegate
                {
                    badgeToDestroy.Destroy();
                });
                this.oldBadge = Pool.UI.CreateView<BadgeRankMediator>(this.oldBadgeParent, string.Empty, false);
                this.oldBadge.SetLevel(this.currentLevel);
                // The replacement keeps the starting rank; the new rank appears later, in the
                // rank-up stage.
                this.oldBadge.SetRank(startingRankId);
                this.oldBadge.GetAnimator().SetBool("appear", true);
                this.oldBadge.GetAnimator().SetTrigger("Show");
                PlayerRank rankByLevel = Pool.Defs.XpValues.GetRankByLevel(this.currentLevel);
                this.newBadge.SetLevel(this.currentLevel + 1);
                this.newBadge.SetRank(rankByLevel.ID);
                // Recomputed from the rank at the current level, so the levels-left text counts
                // toward the following rank.
                this.nextRank = Pool.Defs.XpValues.GetNextRank(rankByLevel.ID);
            }
            // The target level in the text is at least one above the starting level. Example:
            // starting level 4 with XP still in level 4 gives max(5, 5) = 5.
            int nextLevel = Math.Max(Pool.Defs.XpValues.GetLevelByXp(xp).ID + 1, startingLevel + 1);
            this.View.XpSlider.value = Pool.Defs.XpValues.PercentOfLevelComplete(xp);
            // Token 0 shows only the XP gained so far, not the total.
            this.View.XpText.SetLocalTokenValue("0", (xp - initialXp).ToString());
            this.View.XpNextLevelText.SetLocalTokenValues(new Dictionary<string, string>
            {
                {
                    "0",
                    xp.ToString()
                },
                {
                    "1",
                    Pool.Defs.XpValues.GetLevelById(nextLevel).XP.ToString()
                }
            });
            if (this.nextRank != null)
            {
                // Levels left until the next rank, never below 0.
                this.View.XpMoreLevelsText.SetLocalTokenValue("0", Math.Max(this.nextRank.Level - this.currentLevel, 0).ToString());
                this.nextRankBadge.SetLevel(this.nextRank.Level);
                this.nextRankBadge.SetRank(this.nextRank.ID);
                return;
            }
            // With no next rank, the levels-left text and the next-rank badge area are hidden.
            this.View.XpMoreLevelsText.gameObject.SetActive(false);
            this.View.NextRankParent.SetActive(false);
        }

        private void HandleXpAnimEnded()
        {
            if (!this.isLevelUp)
            {
                this.View.BenefitsButton.gameObject.SetActive(true);
                this.View.PlayButton.gameObject.SetActive(true);
                return;
            }
            this.View.XpRewardGroup.SetActive(false);
            this.View.LevelUpCaption.SetActive(true);
            this.View.CurrencyRewardGroup.SetActive(true);
            this.View.RanksAnimator.SetTrigger("Show");
            Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.NewXpLevelReached, 1f, false, 0f, 0f, 0);
            // On a rank-up the rewards are claimed automatically after AutoCurrencyAnimTime;
            // otherwise the player presses the reward button.
            if (this.isRankUp)
            {
                this.WaitFor(this.AutoCurrencyAnimTime, new Action(this.HandleClaimReward));
                return;
            }
            this.View.RewardButton.gameObject.SetActive(true);
        }

        private void HandleClaimReward()
        {
            if (this.rewardClaimed)
            {
                return;
            }
            this.rewardClaimed = true;
            this.View.RewardButton.gameObject.SetActive(false);
            if (this.coinsReceived > 0)
            {
                // Transfer time is proportional to the amount and capped at MaxParticleTime.
                // Example with the defaults of 2 s and 100: 50 coins gives 1 s, and 300 coins
                // gives 6 s, capped to 2 s.
                float particleTime = Math.Min(this.MaxParticleTime, (float)this.coinsReceived / this.ValueOfMaxParticleTime * this.MaxParticleTime);
                Pool.Observer.FireEvent<TransferMoneyEvent>(new TransferMoneyEvent(new Money(this.coinsReceived, CurrencyType.Coin), this.View.CoinsRewardGroup.transform.position, particleTime, new Action<float>(this.SetCoinsText), new Action(this.HandleCoinsAnimationComplete)));
                // Fallback call after twice the transfer time, so the chain goes on even without
                // the transfer callback; coinsTransfered turns the second call into a no-op.
                DelayedActions.WaitFor(particleTime * 2f, new Action(this.HandleCoinsAnimationComplete));
                return;
            }
            // No coins: go straight to the cash stage.
            this.HandleCoinsAnimationComplete();
        }

        private void SetCoinsText(float value)
        {
            Math.Round((double)value);
        }

        private void HandleCoinsAnimationComplete()
        {
            if (this.coinsTransfered)
            {
                return;
            }
            this.coinsTransfered = true;
            if (this.cashReceived > 0)
            {
                // Same proportional, capped timing as the coin transfer, applied to the cash
                // amount.
                float particleTime = Math.Min(this.MaxParticleTime, (float)this.cashReceived / this.ValueOfMaxParticleTime * this.MaxParticleTime);
                Pool.Observer.FireEvent<TransferMoneyEvent>(new TransferMoneyEvent(new Money(this.cashReceived, CurrencyType.Cash), this.View.CashRewardGroup.transform.position, particleTime, new Action<float>(this.SetCashText), new Action(this.HandleCashAnimationComplete)));
                DelayedActions.WaitFor(particleTime * 2f, new Action(this.HandleCashAnimationComplete));
                return;
            }
            // No cash: go straight to the final stage.
            this.HandleCashAnimationComplete();
        }

        private void SetCashText(float value)
        {
            Math.Round((double)value);
        }

        private void HandleCashAnimationComplete()
        {
            if (this.cashTransfered)
            {
                return;
            }
            this.cashTransfered = true;
            this.View.BenefitsButton.gameObject.SetActive(true);
            if (this.hasNewItems)
            {
                this.View.ProductsRewardGroup.SetActive(true);
                this.View.CurrencyRewardGroup.SetActive(false);
            }
            // Rank-up sequence: after RankUpAnimTime the old badge plays its rank-up disappear and
            // is destroyed after RankDisappearAnimTime. A badge with the new level and rank then
            // appears under ActualRankParent, and after another RankUpAnimTime the final buttons
            // are shown.
            if (this.isRankUp)
            {
                this.View.LevelUpCaption.SetActive(false);
                this.View.RankUpCaption.SetActive(true);
                this.View.RanksAnimator.SetTrigger("Show");
                this.WaitFor(this.RankUpAnimTime, delegate
                {
                    Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.NewRankReached, 1f, false, 0f, 0f, 0);
                    this.oldBadge.GetAnimator().SetBool("appear", false);
                    this.oldBadge.GetAnimator().SetBool("rankup", true);
                    this.oldBadge.GetAnimator().SetTrigger("Show");
                    this.WaitFor(this.RankDisappearAnimTime, delegate
                    {
                        this.oldBadge.Destroy();
                    });
                    BadgeRankMediator badgeRankMediator = Pool.UI.CreateView<BadgeRankMediator>(this.View.ActualRankParent, string.Empty, false);
                    badgeRankMediator.SetLevel(this.progress.NewLevel);
                    badgeRankMediator.SetRank(this.progress.NewRank);
                    badgeRankMediator.GetAnimator().SetBool("appear", true);
                    badgeRankMediator.GetAnimator().SetBool("rankup", true);
                    badgeRankMediator.GetAnimator().SetTrigger("Show");
                    this.WaitFor(this.RankUpAnimTime, new Action(this.HandleRankAnimationComplete));
                });
                return;
            }
            // No rank-up: show the final buttons now.
            this.HandleRankAnimationComplete();
        }

        private void HandleRankAnimationComplete()
        {
            if (this.hasNewItems)
            {
                this.View.CheckProductsButton.gameObject.SetActive(true);
                return;
            }
            this.View.BenefitsButton.gameObject.SetActive(true);
            this.View.PlayButton.gameObject.SetActive(true);
        }
    }
}
