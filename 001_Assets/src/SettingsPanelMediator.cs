/*
 * Runs the settings panel: feedback, about, Facebook login or logout, language cycling and a sound
 * toggle. OnInit attaches the handlers and syncs the sound, language and login displays to the
 * current state. It then listens for OwnerLoggedInEvent and SettingsChangedEvent, and DoDestroy
 * removes both listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Drarorel.ClientSDK.Localization;
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Support;
using Drarorel.ClientSDK.Localization.Internal;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.UI;
using Drarorel.SDK.Providers;

public class SettingsPanelMediator : BaseMediator 
{
    Toggle _soundButton;
    GameObject _soundTextOn;
    GameObject _soundTextOff;

    /// <summary>
    /// Maps a language code to its flag sprite name. It holds cs and en, so UpdateLanguageButton
    /// throws KeyNotFoundException for any other code.
    /// </summary>
    private Dictionary<string, string> LangToText;

    public SettingsPanelMediator()
    {
        LangToText = new Dictionary<string, string>();
        LangToText.Add("cs", "GuiFlagCZE");
        LangToText.Add("en", "GuiFlagENG");
    }

    private void LoginOrLogoutFb()
    {
        // The login and logout buttons fire this same event; which button is visible follows
        // OwnerLoggedInEvent through UpdateFBStatus.
        Pool.Observer.FireEvent(new LoginButtonPressedEvent());

    }

    private void ChangeLanguage()
    {
        var tm = ProviderContainer.GetText();
        var languages = tm.AvailableLanguages;
        // Cycles to the next available language and wraps at the end: with [en, cs] and current
        // cs, (1 + 1) % 2 = 0 gives en. A current code missing from the list gives IndexOf -1,
        // which selects the first language.
        string language = languages[(languages.IndexOf(tm.CurrentLanguage.Code) + 1) % languages.Count];
        tm.ChangeLanguage(language);

        UpdateLanguageButton(language);
    }

    void UpdateLanguageButton(string NextLan)
    {
        Image lan = GetComponentFromChildWithName<Image>("LanguageImage");
        lan.sprite = Pool.Assets.GetSpriteFromCollection("GuiTextures/Textures/GuiDefaultElements", LangToText[NextLan]);
    }

    protected override void OnInit()
    {
        AttachButtonListener("ButtonFeedback", ShowFeedback);
        AttachButtonListener("ButtonAbout", ShowAbout);
        AttachButtonListener("ButtonLogoutFb", LoginOrLogoutFb);
        AttachButtonListener("ButtonLoginFb", LoginOrLogoutFb);
        AttachButtonListener("ButtonLanguage", ChangeLanguage);

        // The toggle's bool is ignored; each change inverts the stored SoundOn.
        AttachToggleListener("ToggleSound", (bool b) => { Pool.Defs.Settings.SoundOn = !Pool.Defs.Settings.SoundOn; });
        _soundButton = GetComponentFromChildWithName<Toggle>("ToggleSound");
        _soundTextOn = GetChildGameObject("TextSoundOn");
        _soundTextOff = GetChildGameObject("TextSoundOff");

        HandleSettingsChanged(null);
        UpdateLanguageButton(ProviderContainer.GetText().CurrentLanguage.Code);
        UpdateFBStatus(Pool.Service.Platform.LoginManager.IsFacebook);

        Pool.Observer.AddListener<OwnerLoggedInEvent>(HandleUserLoggedIn);
        Pool.Observer.AddListener<SettingsChangedEvent>(HandleSettingsChanged);

        base.OnInit();
    }

    protected override void DoDestroy()
    {
        Pool.Observer.RemoveListener<OwnerLoggedInEvent>(HandleUserLoggedIn);
        Pool.Observer.RemoveListener<SettingsChangedEvent>(HandleSettingsChanged);
    }    

    void ShowAbout()
    {
        Pool.UI.CreatePopUp<AboutPopUpMediator>();
    }

    void ShowFeedback()
    {
        Singleton<SupportManager>.Instance.DefaultProvider.ShowFaq();
    }

    void HandleUserLoggedIn(OwnerLoggedInEvent e)
    {
        UpdateFBStatus(e.isFacebook);
    }

    void HandleSettingsChanged(SettingsChangedEvent e)
    {
        // The toggle is on when sound is off, matching the inverted handler set in OnInit.
        _soundButton.isOn = !Pool.Defs.Settings.SoundOn;
        _soundTextOn.SetActive(Pool.Defs.Settings.SoundOn);
        _soundTextOff.SetActive(!Pool.Defs.Settings.SoundOn);
    }

    void UpdateFBStatus(bool isFacebook)
    {
        // One of the two Facebook buttons is visible at a time: login when not on Facebook, logout
        // when on it.
        GetChildGameObject("ButtonLoginFb").SetActive(!isFacebook);
        GetChildGameObject("ButtonLogoutFb").SetActive(isFacebook);
    }
}
