/*
 * Runs the in-match menu. It has a give-up button that fires GiveUpButtonPressedEvent and closes
 * the menu, and a sound toggle that flips Pool.Defs.Settings.SoundOn. Display state follows
 * SettingsChangedEvent and MatchEndEvent listeners, which are added in OnInit and removed in
 * DoDestroy.
 */
using UnityEngine.UI;
using UnityEngine;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.UI;

public class MatchMenuMediator : BaseMediator, IMatchMenuMediator
{
    private Button _giveUpButton;
    private Toggle _soundButton;
    private GameObject _soundTextOn;
    private GameObject _soundTextOff;

    protected override void OnInit()
    {
        AttachButtonListener("ButtonGiveUp", HandleGiveUp);
        // The toggle's bool is ignored; each change inverts the stored setting.
        AttachToggleListener("ToggleSound", (bool b) => { Pool.Defs.Settings.SoundOn = !Pool.Defs.Settings.SoundOn; });
        _giveUpButton = GetComponentFromChildWithName<Button>("ButtonGiveUp");

        // With no match in the model there is nothing to give up, so the button starts disabled.
        if (Pool.Model.Match == null)
            _giveUpButton.interactable = false;

        _soundButton = GetComponentFromChildWithName<Toggle>("ToggleSound");
        _soundTextOn = GetChildGameObject("TextSoundOn");
        _soundTextOff = GetChildGameObject("TextSoundOff");

        // Called once with null so the toggle and labels match the current setting before any
        // event arrives.
        HandleSettingsChanged(null);

        Pool.Observer.AddListener<SettingsChangedEvent>(HandleSettingsChanged);

        Pool.Observer.AddListener<MatchEndEvent>(HandleMatchEnd);

        base.OnInit();
    }

    void HandleSettingsChanged(SettingsChangedEvent e)
    {
        _soundButton.isOn = !Pool.Defs.Settings.SoundOn;
        _soundTextOn.SetActive(!Pool.Defs.Settings.SoundOn);
        _soundTextOff.SetActive(Pool.Defs.Settings.SoundOn);
    }

    void HandleMatchEnd(MatchEndEvent e)
    {
        _giveUpButton.interactable = false;
        Debug.Log("MatchMenuMed 1");
    }

    void HandleGiveUp()
    {
        Pool.Observer.FireEvent(new GiveUpButtonPressedEvent());
        
        Destroy();
    }

    protected override void DoDestroy()
    {
        Pool.Observer.RemoveListener<SettingsChangedEvent>(HandleSettingsChanged);
        Pool.Observer.RemoveListener<MatchEndEvent>(HandleMatchEnd);
    }

    public RectTransform BoundingRectangle()
    {
        // Returns null before initialisation; afterwards it returns the PanelBackground rect found
        // under UI.
        if (Inited)
            return GetComponentFromChildWithName<RectTransform>("PanelBackground", UI);
        else return null;
    }
}
