/*
 * Maps UI button clicks to analytics events and forwards them to AnalyticHelpers. A static
 * constructor builds a lookup from mediator type and button name to fixed event parameters.
 * HandleButtonClick finds the entry, fills a missing string2 from current game state, and logs it
 * as a UI action. The string constants are the values written into the event fields.
 */
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Localization.Internal;
using Drarorel.ClientSDK.Localization;
using System.Collections.Generic;
using UnityEngine;
using System;
using static Assets.Scripts.Pool.Pool;
using Assets.Scripts.Utils;
using Drarorel.SDK.Providers;

public class PoolAnalitics
{
    //Home
    public const string WhiteMove = "white-move";
    public const string ShotAim = "shot-aim";
    public const string Home = "home";
    public const string OwProfile = "owner-profile";
    public const string Cues = "cues";
    public const string CueLevelUp = "cue-level-up";
    public const string Shop = "shop";
    public const string Settings = "settings";

    //Stage
    public const string Stage = "stage";
    //PreMatch

    public const string PreMatch = "pre-match";
    public const string Match = "match";
    public const string GivUp = "give-up";
    public const string PostMatch = "post-match";
    //two words
    public const string Avatar = "avatar";
    public const string Play = "play";
    public const string Sc = "sc";
    public const string Hc = "hc";
    public const string Back = "back";

    public const string Manage = "manage";
    public const string Select = "select";
    public const string LevelUp = "level-up";
    public const string Sell = "sell";
    public const string Ok = "ok";

    public const string CuePack = "cue-package";
    public const string SCPack = "sc-package";
    public const string HCPAck = "hc-package";



    public const string FB = "facebook";
    public const string Sound = "sound";
    public const string Language = "language";

    public const string PvE = "pve";
    public const string PvP = "pvp";

    public const string Info = "info";

    public const string Cansel = "cancel";

    public const string Close = "close";
    public const string RewardClaim = "reward-claim";

    public const string OpProfile = "opponent-profile";

    public const string Break = "break";
    public const string Table = "table";
    public const string OutOfTime = "out-of-time";
    public const string OutOfBorder = "out-of-border";
    public const string NoDrag = "no-drag";
    public const string Login = "login";
    public const string Logout = "logout";
    public const string Left = "left";
    public const string Right = "right";
    public const string On = "on";
    public const string Off = "off";

    /// <summary>
    /// Set by the static constructor; the outer key is the mediator type, and the inner key is the
    /// button name passed to HandleButtonClick.
    /// </summary>
    public static Dictionary<Type, Dictionary<string, AnalicicsParams>> ButtonAnaliticsParams;
    static PoolAnalitics()
    {
        // Built in a local and published at the end, so the public field is set only after every
        // entry is added; a repeated key in any initializer would throw and the class would fail
        // to initialize.
        var _ButtonAnaliticsParams = new Dictionary<Type, Dictionary<string, AnalicicsParams>>();

        // Entries without string2 leave it null, and HandleButtonClick fills it at click time; for
        // example, PlayButton logs st2 home and st3 play.
        _ButtonAnaliticsParams.Add(typeof(GameMenuMediator), new Dictionary<string, AnalicicsParams>
        {
            {"PlayButton", new AnalicicsParams{ st2 = Home, st3 = Play } },
            {"ButtonSettings", new AnalicicsParams{  st2 = Home, st3 = Settings} }
        });

        _ButtonAnaliticsParams.Add(typeof(LeftBarMediator), new Dictionary<string, AnalicicsParams>
        {
            {"ButtonCues",new AnalicicsParams{ st2 = Home, st3 = Cues } },
            {"ButtonShop",new AnalicicsParams{ st2 = Home, st3 = Shop } }
        });

        _ButtonAnaliticsParams.Add(typeof(TopBarMediator), new Dictionary<string, AnalicicsParams>
        {
            { "ButtonPortrait",new AnalicicsParams{ st2 = Home, st3 = OwProfile } },
            { "ButtonAddCash",new AnalicicsParams{ st2 = Home, st3 = Sc } },
            {"ButtonAddCoins",new AnalicicsParams{ st2 = Home, st3 = Hc } }
        });

        // None of these entries set string2, so any value logged for them comes from
        // TryGetString2By.
        _ButtonAnaliticsParams.Add(typeof(global::SettingsPanelMediator), new Dictionary<string, AnalicicsParams>
        {
            {"ButtonLoginFb",new AnalicicsParams{ st2 = Settings, st3 = FB } },
            {"ButtonLanguage",new AnalicicsParams{ st2 = Settings, st3 = Language } },
            {"ToggleSound",new AnalicicsParams{ st2 = Settings, st3 = Sound } }
        });

        // Avatar buttons carry a fixed string2 of left or right, so no runtime lookup happens for
        // them.
        _ButtonAnaliticsParams.Add(typeof(OwnerInfoMediator), new Dictionary<string, AnalicicsParams>
        {
            {"ButtonChangeAvatarRight", new AnalicicsParams{  st2 = OwProfile, st3 = Avatar, string2 = Right} },
            {"ButtonChangeAvatarLeft", new AnalicicsParams{  st2 = OwProfile, st3 = Avatar, string2 = Left} },
            {"ButtonBack", new AnalicicsParams{ st2 = OwProfile, st3 = Back} }
        });

        // These two buttons carry fixed login and logout values rather than a lookup.
        _ButtonAnaliticsParams.Add(typeof(ProfileMediator), new Dictionary<string, AnalicicsParams>
        {
            {"ButtonLoginFb",new AnalicicsParams{ st2 = OwProfile, st3 = FB, string2 = Login } },
            {"ButtonLogoutFb",new AnalicicsParams{ st2 = OwProfile, st3 = FB, string2 = Logout } }
        });

        _ButtonAnaliticsParams.Add(typeof(CuesPopUpMediator), new Dictionary<string, AnalicicsParams>
        {
            { "ButtonBack",new AnalicicsParams{ st2 = Cues, st3 = Back} },
        });

        _ButtonAnaliticsParams.Add(typeof(ConsumeCuePopUpMediator), new Dictionary<string, AnalicicsParams>
        {
            { "ButtonCancel",new AnalicicsParams{ st2 = CueLevelUp, st3 = Back} },
            { "ButtonConsume",new AnalicicsParams{ st2 = CueLevelUp, st3 = Ok} },
        });

        _ButtonAnaliticsParams.Add(typeof(ShopPopUpMediator), new Dictionary<string, AnalicicsParams>
        {
            { "ButtonBack",new AnalicicsParams{ st2 = Shop, st3 = Back} },
            {"ButtonCues", new AnalicicsParams { st2 = Shop, st3 = Cues } },
            {"ButtonSC", new AnalicicsParams { st2 = Shop, st3 = Sc } },
            {"ButtonHC", new AnalicicsParams { st2 = Shop, st3 = Hc } }
        });

        // The PvE value is logged for the button named ButtonCollect.
        _ButtonAnaliticsParams.Add(typeof(PreMatchPopUpMediator), new Dictionary<string, AnalicicsParams>
        {
            { "ButtonBack", new AnalicicsParams{ st2 = Stage, st3 = Back} },
            {"ButtonPVP",new AnalicicsParams {st2 = Stage,st3 = PvP } },
            {"ButtonCollect",new AnalicicsParams {st2 = Stage, st3 = PvE } }
        });

        _ButtonAnaliticsParams.Add(typeof(PreMatchGuiMediator), new Dictionary<string, AnalicicsParams>
        {
            { "ButtonBack", new AnalicicsParams{ st2 = Stage, st3 = Back} },
             {"ButtonPVP", new AnalicicsParams{  st2 = Stage, st3 = PvP} },
            {"ButtonCollect",new AnalicicsParams{ st2 = Stage, st3 = PvE } }
        });

        _ButtonAnaliticsParams.Add(typeof(ConnectingPopUpMediator), new Dictionary<string, AnalicicsParams>
        {
            { "ButtonBack", new AnalicicsParams{ st2 = PreMatch, st3 = Cansel} }
        });

        // Match buttons have no fixed string2, so the stage ID of the current or last match is
        // logged instead.
        _ButtonAnaliticsParams.Add(typeof(MatchMenuMediator), new Dictionary<string, AnalicicsParams>
        {
            { "ButtonGiveUp", new AnalicicsParams{ st2 = Match, st3 = GivUp} }
        });

        _ButtonAnaliticsParams.Add(typeof(MatchGUIMediator), new Dictionary<string, AnalicicsParams>
        {
            {"ButtonMenu", new AnalicicsParams{  st2 = Match, st3 = Settings} },
            {"OwnerPortraitGroup", new AnalicicsParams{  st2 = Match, st3 = OwProfile} },
            {"OpponentPortraitGroup", new AnalicicsParams{  st2 = Match, st3 = OpProfile} }
        });

        // Post-match buttons get the last match's stage ID as string2.
        _ButtonAnaliticsParams.Add(typeof(AfterMatchPopUpMediator), new Dictionary<string, AnalicicsParams>
        {
            {"ButtonReward", new AnalicicsParams{  st2 = PostMatch, st3 = RewardClaim} },
            {"ButtonExit", new AnalicicsParams{  st2 = PostMatch, st3 = Close} },
        });

        ButtonAnaliticsParams = _ButtonAnaliticsParams;
    }
    /// <summary>
    /// Clicks on types or names missing from the map are ignored. None of the map's entries set
    /// value2, so it is 0 for them. Example: ButtonMenu on MatchGUIMediator logs st2 match, st3
    /// settings and the running match's stage ID.
    /// </summary>
    public static void HandleButtonClick(Type type, string name)
    {
        if (ButtonAnaliticsParams.ContainsKey(type) && ButtonAnaliticsParams[type].ContainsKey(name))
        {
            var element = ButtonAnaliticsParams[type][name];
            LogGameUiAction(element.st2, element.st3, element.value2, element.string2 ?? TryGetString2By(type, name));
        }
    }

    /// <summary>
    /// Returns null for any type or name not listed below, leaving string2 null in the event.
    /// </summary>
    private static string TryGetString2By(Type type, string name)
    {
        if (type == typeof(MatchMenuMediator) || type == typeof(MatchGUIMediator))
        {
            // Uses the running match, or the last one when none is running, and logs the stage ID
            // as text.
            return (Model.Match== null ? Model.LastMatch: Model.Match).GetStage().ID.ToString();
        }
        else if (type == typeof(AfterMatchPopUpMediator))
        {
            return Model.LastMatch.GetStage().ID.ToString();
        }
        else if (type == typeof(SettingsPanelMediator))
        {
            if (name == "ButtonLoginFb")
            {
                // Logs login when the Facebook check is true and logout otherwise.
                return Service.Platform.LoginManager.IsFacebook ? Login : Logout;
            }
            else if (name == "ToggleSound")
            {
                return Defs.Settings.SoundOn ? On : Off;
            }
            else if (name == "ButtonLanguage")
            {
                // Logs the code of the current language.
                return ProviderContainer.GetText().CurrentLanguage.Code;
            }
        }

        return null;
    }

    /// <summary>
    /// Logs a click-valid action with st1 ui and both dates at DateTime.MinValue; the value is
    /// seconds since startup, truncated, so Time.time 12.7 gives 12.
    /// </summary>
    public static void LogGameUiAction(string st2, string st3, long value2, string string2 = null)
    {
        AnalyticHelpers.LogGameAction("click-valid", DateTime.MinValue, DateTime.MinValue, "ui",
            st2, st3, 0, (long)Time.time, value2, 0L, null, string2);
    }

    /// <summary>
    /// General form: the caller supplies the action, st1 and both values; the dates are
    /// DateTime.MinValue and the remaining fixed arguments are 0.
    /// </summary>
    public static void LogGameAction(string action, string st1, string st2, string st3, long value, long value2, string string1 = null, string string2 = null)
    {
        AnalyticHelpers.LogGameAction(action, DateTime.MinValue, DateTime.MinValue, st1, st2, st3, 0, value,
            value2, 0L, string1, string2);
    }
}

/// <summary>
/// Fixed parameters for one button; a null string2 means it is computed at click time, and value2
/// defaults to 0.
/// </summary>
public class AnalicicsParams
{
    public string st2;
    public string st3;
    public long value2;
    public string string2;
}
