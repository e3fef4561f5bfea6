/*
 * Populates a profile view from the user a subclass returns through User(): rank name, nick,
 * country with flag and global position. When the user has stats, it also sets club value,
 * winnings and win rate. Widgets skipped because of missing location or stats keep whatever the
 * view already shows. The back button calls Destroy.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Pool.View.GUIs.BadgeRank;
using Assets.Scripts.Pool.View.GUIs.Profile;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using UnityEngine.UI;

public abstract class ProfileMediator : MediatorWithView<ProfileView>
{
    protected abstract PoolGameUser User();

    /// <summary>
    /// The stats and attractivity that a dialog holding this profile gives it.
    /// </summary>
    public GameUserStats Stats { get; set; }
    public long Attractivity { get; set; }

    protected override void OnInit()
    {
        base.OnInit();

        View.RankText.text = Pool.Defs.XpValues.GetRankById(User().Rank).Name;

        View.NameText.text = User().Nick;
        // Both checks are needed because the country string is lowercased to look up the flag
        // sprite.
        if (User().Location != null && User().Location.Country != null)
        {
            View.CountryText.text = User().Location.Country;
            View.FlagImage.sprite = Assets.Scripts.Pool.Pool.Assets.GetFlagSprite(User().Location.Country.ToLower());
        }

        View.GlobalPositionText.SetLocalTokenValue("0", User().GlobalPosition.ToString()); 

        if (User().Stats != null)
        {
            View.ClubValueText.SetLocalTokenValue("0", User().Stats.ClubValue.ToString());
            View.LastWinningsTextSC.text = User().Stats.WinningsCoins.ToString();
            View.LastWinningsTextHC.text = User().Stats.WinningsCash.ToString();
            
            // Max with 1 keeps a user with no matches from dividing by zero, which gives 0
            // percent. For example, 7 wins of 9 give 77.7, which the cast truncates to 77.
            var percentage = (int)(User().Stats.MatchesWon /(float)Math.Max(User().Stats.MatchesPlayed, 1) *100);
            View.WinPercentageText.SetLocalTokenValues(new Dictionary<string, string>
            {
                {"0", percentage.ToString() }, {"1", User().Stats.MatchesWon.ToString()},{"2", User().Stats.MatchesPlayed.ToString() }
            });
        }

        AttachButtonListener("ButtonBack", () => { Destroy(); });
    }
}
