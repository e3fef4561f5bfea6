/*
 * Thin wrapper over ProviderContainer's analytics for pool game events, plus a set of string
 * constants for event names and labels. Each method forwards to LogGameAction with both time
 * arguments fixed to DateTime.MinValue. The methods differ only in which arguments they fill and
 * which destination they name: HandleButtonClick names none, LogGameAction names
 * DrarorelAndAnalytics and LogGameActionExt names All.
 */
using System;
using Drarorel.Providers.Models;
using Drarorel.SDK.Providers;
using UnityEngine;

public class PoolAnalytics {

    /// <summary>
    /// Logs a "click-valid" action with "ui" as the first string and level, value2 and value3 set
    /// to 0. value is Time.time, the seconds since the game started, truncated to whole seconds,
    /// and the two trailing strings are the type's short Name and the given name.
    /// </summary>
    public static void HandleButtonClick(Type type, string name) {
        ProviderContainer.GetAnalytics().LogGameAction("click-valid", DateTime.MinValue, DateTime.MinValue, "ui", null, null,0,
            (long) Time.time, 0, 0, type.Name, name);
    }

    /// <summary>
    /// Sends to the Drarorel and analytics destinations only, with the third numeric value and third
    /// string fixed to 0 and null.
    /// </summary>
    public static void LogGameAction(string action, string st1, string st2, string st3 = null, long value = 0, long value2 = 0, string string1 = null, string string2 = null, object data = null, byte level = 0)
    {
        ProviderContainer.GetAnalytics().LogGameAction(action, DateTime.MinValue, DateTime.MinValue, st1, st2, st3, level, value, value2, 0, string1, string2, null, data, AnalyticsProviderDestination.DrarorelAndAnalytics);
    }

    /// <summary>
    /// Unlike LogGameAction, this passes value3 and string3 through and sends to every destination.
    /// Although level comes last here, it goes before the numeric values in the provider call.
    /// </summary>
    public static void LogGameActionExt(string action, string st1, string st2, string st3 = null, long value = 0, long value2 = 0, long value3 = 0, string string1 = null, string string2 = null, string string3 = null, object data = null, byte level = 0)
    {
        ProviderContainer.GetAnalytics().LogGameAction(action, DateTime.MinValue, DateTime.MinValue, st1, st2, st3, level, value, value2, value3, string1, string2, string3, data, AnalyticsProviderDestination.All);
    }

    /// <summary>
    /// Each constant is the exact string that gets sent, so editing a value changes the recorded
    /// name. No method in this class reads these constants itself.
    /// </summary>
    public const string Send = "send";
    public const string Open = "open";
    public const string WhiteMove = "white-move";
    public const string ShotAim = "shot-aim";
    public const string SpinChanged = "spin-changed";
    public const string InputChange = "input-change";
    public const string ShotConfirmed = "shot-confirmed";
    public const string PhxRevert = "phx-revert";
    public const string Home = "home";
    public const string OwProfile = "owner-profile";
    public const string Cues = "cues";
    public const string Collectible = "collectible";
    public const string CueLevelUp = "cue-level-up";
    public const string Shop = "shop";
    public const string Settings = "settings";
    public const string Quickchat = "quickchat";
    public const string Stage = "stage";
    public const string Messaging = "messaging";
    public const string GiveUp = "give-up";
    public const string PostMatch = "post-match";
    public const string Avatar = "avatar";
    public const string Play = "play";
    public const string Sc = "sc";
    public const string Hc = "hc";
    public const string Product = "product";
    public const string Back = "back";
    public const string Manage = "manage";
    public const string Select = "select";
    public const string LevelUp = "level-up";
    public const string Sell = "sell";
    public const string Ok = "ok";
    /// <summary>
    /// SkipTutor and TutorialSkip hold different strings, so they record separate events and cannot
    /// stand in for each other.
    /// </summary>
    public const string SkipTutor = "skip-tutorial";
    public const string CuePack = "cue-package";
    public const string SCPack = "sc-package";
    public const string HCPack = "hc-package";
    public const string FB = "facebook";
    public const string Sound = "sound";
    public const string Language = "language";
    public const string PvE = "pve";
    public const string PvP = "pvp";
    public const string Info = "info";
    public const string Cancel = "cancel";
    public const string Close = "close";
    public const string RewardClaim = "reward-claim";
    public const string OpProfile = "opponent-profile";
    public const string TutorialOk = "tutorial-ok";
    public const string TutorialRetry = "tutorial-retry";
    public const string TutorialSkip = "tutorial-skip";
    public const string TutorialStart = "tutorial-start";
    public const string LoginFacebook = "login-facebook";
    public const string LoginGuest = "login-guest";
    public const string DelayStartOk = "delay-start-ok";
    public const string DelayStartCancel = "delay-start-cancel";
    public const string DelayTurn = "delay-turn";
    public const string EstablishingConnection = "establishing-connection";
    public const string NoNetwork = "no-network";
    public const string Break = "break";
    public const string Table = "table";
    public const string OutOfTime = "out-of-time";
    public const string MissedBall = "missed-ball";
    public const string OutOfBorder = "out-of-border";
    public const string NoDrag = "no-drag";
    /// <summary>
    /// Click is plain "click", not the "click-valid" that HandleButtonClick sends.
    /// </summary>
    public const string Click = "click";
    /// <summary>
    /// Inside this class, this constant hides the System namespace, so types from that namespace
    /// must be reached through the using directive, as DateTime and Type are.
    /// </summary>
    public const string System = "system";
    public const string Social = "social";
    public const string PreMatch = "pre-match";
    public const string Match = "match";
    public const string Tutorial = "tutorial";
    public const string Connectivity = "connectivity";
    public const string Club = "club";
    public const string Login = "login";
    public const string Logout = "logout";
    public const string Left = "left";
    public const string Right = "right";
    public const string On = "on";
    public const string Off = "off";
    public const string AppStart = "app-start";
    public const string Start = "start";
    public const string Step1 = "step-1";
    public const string Step2 = "step-2";
    public const string Step3 = "step-3";
    public const string Step4 = "step-4";
    public const string WrongStateOnly = "wrong-state-only";
    public const string WrongPositions = "wrong-positions";
}
