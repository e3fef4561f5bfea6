/*
 * Shows the owner's profile pop-up. OnInit creates a rank badge inside RankContainer, wires the
 * buttons by child name and fills the view. UpdateProfile reads everything from Pool.Model.Owner,
 * and SetEnable reruns it each time the pop-up is enabled, so reopening shows current values.
 * Stats fields are filled only when Stats exists. The benefits and rank buttons disable themselves
 * briefly after a press.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Service;
using Assets.Scripts.Pool.View.GUIs.BadgeRank;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using Drarorel.ClientSDK.Localization;
using Drarorel.SDK;

namespace Assets.Scripts.Pool.View.PopUps.ProfilePopUp
{
    /// <summary>
    /// The mediator fills these references directly in UpdateProfile.
    /// </summary>
    class ProfilePopUpView: Assets.Scripts.Common.View.Mediators.View
    {
        [Header("Buttons")]
        public UnityEngine.UI.Button BackButton;
        public UnityEngine.UI.Button BenefitsButton;
        public UnityEngine.UI.Button LoginButton;

        [Header("Rank")]
        public GameObject RankContainer;
        public LocalizableText RankText;

        [Header("Stats")]
        public UnityEngine.UI.Image FlagImage;
        public UnityEngine.UI.Text NameText;
        public UnityEngine.UI.Text CountryText;
        public LocalizableText GlobalPositionText;
        public LocalizableText NextLevelText;
        public LocalizableText ClubValueText;
        public UnityEngine.UI.Text LastWinningsTextSC;
        public UnityEngine.UI.Text LastWinningsTextHC;
        public LocalizableText WinPercentageText;
        public LocalizableText BestScoreText;
        public UnityEngine.UI.Text TotalPocketedText;
        public UnityEngine.UI.Text BestStrikeText;
        public LocalizableText ID;
    }
}

namespace Assets.Scripts.Pool.View.PopUps.ProfilePopUp
{
class ProfilePopUpMediator : MediatorWithView<Assets.Scripts.Pool.View.PopUps.ProfilePopUp.ProfilePopUpView>
{
    /// <summary>
    /// Child badge created in OnInit; UpdateProfile null-checks it.
    /// </summary>
    BadgeRankMediator badgeRankMediator;

    public ProfilePopUpMediator()
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

      badgeRankMediator=Pool.UI.CreateView<BadgeRankMediator>(View.RankContainer, string.Empty, false);

            // Tapping the rank container does the same as the benefits button.
            AttachButtonListener("ActualRankContainer", BenefitsButtonPressed);
            AttachButtonListener("ButtonLoginFb", delegate
            {
                Pool.Observer.FireEvent(new LoginButtonPressedEvent());
            });
            AttachButtonListener("ButtonBenefits", BenefitsButtonPressed);
            AttachButtonListener("ButtonSetCharacter", OnButtonSetCharacterClicked);
            AttachButtonListener("ButtonBack", delegate
            {
                Pool.Observer.FireEvent(new BackButtonPressedEvent());
            });

            UpdateProfile();
    }


    void UpdateProfile()
    {

        if(badgeRankMediator!=null)
        {
            badgeRankMediator.SetLevel(Pool.Model.Owner.Level);
            badgeRankMediator.SetRank(Pool.Model.Owner.Rank);
        }

        // Rank name looked up from the owner's rank id through XpValues.
        View.RankText.text = Pool.Defs.XpValues.GetRankById(Pool.Model.Owner.Rank).Name;

        // Basic Info
        View.NameText.text = Pool.Model.Owner.Nick;

        // With no country code, the country text and flag are left unchanged.
        if (Pool.Model.Owner.GeoLocationAlpha3 != null)
        {
            View.CountryText.text = Pool.Model.Owner.GeoLocationAlpha3;
            View.FlagImage.sprite = Pool.Assets.GetFlagSprite(Pool.Model.Owner.GeoLocationAlpha3.ToLower());
        }

        View.GlobalPositionText.SetLocalTokenValue("0", Pool.Model.Owner.GlobalPosition.ToString());

        // Stats
        if (Pool.Model.Owner.Stats != null)
        {
            // Token "0" is the current experience; token "1" is the XP defined for the next level
            // (Level + 1).
            View.NextLevelText.SetLocalTokenValues(new Dictionary<string, string>
            {
                { "0",  FormatingUtils.FormatBigNumber(Pool.Model.Owner.Experience, false) },
                { "1",  FormatingUtils.FormatBigNumber(Pool.Defs.XpValues.GetLevelById(Pool.Model.Owner.Level + 1).XP, true) }
            });

            View.ClubValueText.SetLocalTokenValue("0", Pool.Model.Owner.Stats.ClubValue.ToString());

            View.LastWinningsTextSC.text = Pool.Model.Owner.Stats.WinningsCoins.ToString();
            View.LastWinningsTextHC.text = Pool.Model.Owner.Stats.WinningsCash.ToString();

            // Math.Max guards against dividing by zero, and the cast truncates. For example, 7 won
            // of 9 gives 77.7, shown as 77; 0 of 0 gives 0.
            int winPercentage = (int)((float)Pool.Model.Owner.Stats.MatchesWon / Math.Max((float)Pool.Model.Owner.Stats.MatchesPlayed, 1f) * 100f);
            View.WinPercentageText.SetLocalTokenValues(new Dictionary<string, string>
            {
                { "0",  winPercentage.ToString() },
                { "1",  Pool.Model.Owner.Stats.MatchesWon.ToString() },
                { "2",  Pool.Model.Owner.Stats.MatchesPlayed.ToString() }
            });

            View.BestScoreText.SetLocalTokenValue("0", Pool.Model.Owner.Stats.BestMatchXp.ToString());
            View.TotalPocketedText.text = Pool.Model.Owner.Stats.BallsPotted.ToString();
            View.BestStrikeText.text = Pool.Model.Owner.Stats.BestBallStrike.ToString();
        }

        // The login button is shown only when the current login is not through Facebook.
        View.LoginButton.gameObject.SetActive(!Pool.Service.Platform.LoginManager.IsFacebook);

        // Token "0" is the user id; token "1" is the client version.
        View.ID.SetLocalTokenValues(new Dictionary<string, string>
        {
            { "0",  Pool.Model.Owner.UserID.ToString() },
            { "1",  ClientVersionInfo.Instance.Version }
        });

    }

    /// <summary>
    /// Refreshes only when enabling, so hiding the pop-up does no work.
    /// </summary>
    override public void SetEnable(bool val)
    {
        base.SetEnable(val);

        if (val)
            UpdateProfile();
    }


    /// <summary>
    /// Fires the benefits event, then disables both the benefits button and the rank container
    /// button for 1 second so repeated taps don't fire it again.
    /// </summary>
    void BenefitsButtonPressed()
    {
        Pool.Observer.FireEvent(new BenefitsButtonPressedEvent());

        View.BenefitsButton.interactable = false;
        View.RankContainer.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = false;

        DelayedActions.WaitFor(1f, delegate
        {
            View.BenefitsButton.interactable = true;
            View.RankContainer.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;
        });
    }

    void OnButtonSetCharacterClicked()
    {
        // Opens the club menu at the state that matches the owner's avatar category.
        Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubFsm.GetStateByAvatarCategory(Pool.Model.Owner.GameAvatarCategory)));
    }

}
}
