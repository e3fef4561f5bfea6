/*
 * Drives the in-match settings panel, which has a give-up button and a sound toggle. The toggle
 * only flips the shared SoundOn setting. The toggle state and the on/off labels are redrawn from
 * SettingsChangedEvent, so they follow the setting wherever it changes. Give-up is disabled when
 * no match exists or once MatchEndEvent arrives. Pressing it fires GiveUpButtonPressedEvent and
 * destroys the panel, and DoDestroy removes both listeners.
 */
using Assets.Scripts.Pool.Events.UI;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;

public class MatchSettingsPanelMediator : BaseMediator, IMatchMenuMediator
{
	private Button GiveUpButton;
	private Toggle SoundButton;
	private GameObject SoundTextOn;
	private GameObject SoundTextOff;

	protected override void OnInit()
	{
		GiveUpButton = this.GetComponentFromChildWithName<Button>("ButtonGiveUp");

		if (Pool.Model.Match == null)
		{
			GiveUpButton.interactable = false;
		}

		SoundButton = this.GetComponentFromChildWithName<Toggle>("ToggleSound");

		SoundTextOn = this.GetChildGameObject("TextSoundOn");
		SoundTextOff = this.GetChildGameObject("TextSoundOff");

		// Called once by hand so the controls show the current setting before any event arrives.
		HandleSettingsChanged(null);
		Pool.Observer.AddListener<SettingsChangedEvent>(HandleSettingsChanged);
		Pool.Observer.AddListener<MatchEndEvent>(HandleMatchEnd);

		base.OnInit();

		this.AttachButtonListener("ButtonGiveUp", HandleGiveUp);
		this.AttachToggleListener("ToggleSound", delegate (bool b) {
			Pool.Defs.Settings.SoundOn = !Pool.Defs.Settings.SoundOn;
		});

	}

	void HandleSettingsChanged(SettingsChangedEvent e)
	{
		// The toggle reads as on when sound is off, the inverse of SoundOn.
		SoundButton.isOn = !Pool.Defs.Settings.SoundOn;
		SoundTextOn.SetActive(Pool.Defs.Settings.SoundOn);
		SoundTextOff.SetActive(!Pool.Defs.Settings.SoundOn);
	}

	private void HandleMatchEnd(MatchEndEvent e)
	{
		GiveUpButton.interactable = false;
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
        if (!inited)
        {
            return null;
        }

        return this.GetComponentFromChildWithName<RectTransform>("PanelBackground", UI);
    }
}
