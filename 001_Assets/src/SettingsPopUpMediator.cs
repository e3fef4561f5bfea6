/*
 * Settings pop-up that manages sound, the interface language, Facebook login state, feedback, the
 * about pop-up and the back button. OnInit syncs every control to the current state, then
 * subscribes to login and settings-changed events so the controls stay current. DoDestroy removes
 * both listeners. The language button cycles through the configured languages, skipping any
 * without a flag sprite. Sound, login and back actions go through shared settings or observer
 * events rather than changing the UI directly.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.Cue;
using Drarorel.ClientSDK.Localization;
using Drarorel.SDK.Providers;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Runtime;
using Drarorel.SDK;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopUpMediator : BaseMediator {

    /// <summary>
    /// Maps language codes to sprite names in the flags atlas. It also limits which languages the
    /// language button can switch to.
    /// </summary>
    private Dictionary<string, string> LangToText = new Dictionary<string, string>() {
        { "cs", "GuiFlagCZE" },
        { "es", "GuiFlagSPA" },
        { "tr", "GuiFlagTUR" },
        { "en", "GuiFlagENG" },
        { "pt", "GuiFlagPOR" },
        { "fr", "GuiFlagFRA" },
        { "it", "GuiFlagITA" },
    };

    private Toggle soundButton;
    private GameObject soundTextOn;
    private GameObject soundTextOff;

    private void ToggleSoundHandler(bool value) {
        // Flips the stored setting and ignores the toggle value passed in.
        Pool.Defs.Settings.SoundOn = !Pool.Defs.Settings.SoundOn;
    }

    private void LoginOrLogoutFb() {
        // Both the login and logout buttons fire this same login event.
        Pool.Observer.FireEvent( new LoginButtonPressedEvent() );
    }

    /// <summary>
    /// Steps cyclically through the configured languages from the current one until it finds one
    /// with a flag. For example, with [en, de, fr] and current en, de is skipped and fr is chosen.
    /// After about 100 tries with no match, it keeps the current language. If the current code is
    /// not in the list, IndexOf gives -1 and the search starts at index 0.
    /// </summary>
    private void ChangeLanguage() {
        var textProvider = ProviderContainer.GetText();
        var languages = textProvider.AvailableLanguagesInConfig;
        var fallback = textProvider.CurrentLanguageCode;
        var next = textProvider.CurrentLanguageCode;
        int idx = 0;
        do {
            next = languages[(languages.IndexOf(next) + 1) % languages.Count];
            if (LangToText.ContainsKey(next))
                break;
        } while (idx++ < 100);
        if (idx >= 100) {
            next = fallback;
        }

        textProvider.ChangeLanguage(next);
        UpdateLanguageButton(next);
    }

    private void UpdateLanguageButton(string NextLan) {
        // A language without a flag leaves the image unchanged.
        if (LangToText.ContainsKey(NextLan)) {
            this.GetComponentFromChildWithName<Image>("LanguageImage").sprite = Pool.Assets.GetSpriteFromCollection(
		         "GuiTextures/Textures/gui_flagsatlas",
                LangToText[NextLan]);
        }
    }

    protected override void OnInit() {

        // Initializes Object References
        soundButton = this.GetComponentFromChildWithName<Toggle>("ToggleSound");
        soundTextOn = GetChildGameObject("TextSoundOn");
        soundTextOff = GetChildGameObject("TextSoundOff");

        // The argument is never read, so null just runs the sync against the current settings.
        HandleSettingsChanged(null);
        UpdateLanguageButton(ProviderContainer.GetText().CurrentLanguageCode);
        UpdateFBStatus(Pool.Service.Platform.LoginManager.IsFacebook);

        Pool.Observer.AddListener<OwnerLoggedInEvent>(HandleUserLoggedIn);
        Pool.Observer.AddListener<SettingsChangedEvent>(HandleSettingsChanged);

        AttachButtonListener("ButtonBack", () => Pool.Observer.FireEvent(new BackButtonPressedEvent()));
        AttachButtonListener("ButtonFeedback", ShowFeedback);
        AttachButtonListener("ButtonAbout", ShowAbout);

        AttachButtonListener("ButtonLogoutFb", LoginOrLogoutFb);
        AttachButtonListener("ButtonLoginFb", LoginOrLogoutFb);
        AttachButtonListener("ButtonLanguage", ChangeLanguage);


        AttachToggleListener("ToggleSound", ToggleSoundHandler);
        base.OnInit();
    }

    protected override void DoDestroy() {
        Pool.Observer.RemoveListener<OwnerLoggedInEvent>(HandleUserLoggedIn);
        Pool.Observer.RemoveListener<SettingsChangedEvent>(HandleSettingsChanged);
    }

    private void ShowAbout() {
        Pool.UI.CreatePopUp<AboutPopUpMediator>();
    }

    private void ShowFeedback() {
        // Opens the support FAQ with both arguments null.
        ProviderContainer.Get<ISupportProvider>().ShowFaq(null, null);
    }
    
    private void HandleUserLoggedIn(OwnerLoggedInEvent e) {
        UpdateFBStatus(e.isFacebook);
    }

    private void HandleSettingsChanged(SettingsChangedEvent e) {
        // The toggle's isOn is the inverse of SoundOn: it is on when sound is off.
        soundButton.isOn = !Pool.Defs.Settings.SoundOn;
        soundTextOn.SetActive(Pool.Defs.Settings.SoundOn);
        soundTextOff.SetActive(!Pool.Defs.Settings.SoundOn);
    }

    private void UpdateFBStatus(bool isFacebook) {
        // Exactly one of the two Facebook buttons is active, based on the login state.
        GetChildGameObject("ButtonLoginFb").SetActive(!isFacebook);
        GetChildGameObject("ButtonLogoutFb").SetActive(isFacebook);
    }
}
