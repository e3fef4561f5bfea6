/*
 * Connects the menu's play and settings buttons to Pool.Observer: each fires a
 * ClubMenuTriggeredEvent with its target menu state. The settings button and its back frame share
 * one visibility flag.
 */
using System;

using UnityEngine;

using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool;

public class GameMenuMediator : BaseMediator, IItemGroupGUIMenu
{
	public GameObject ButtonSettings;
	public GameObject ButtonPlay;
    private GameObject buttonSettingsBackFrame;


    /// <summary>
    /// Stored so that a value set before OnInit is applied once the buttons are found.
    /// </summary>
    private bool settingsButtonVisibility = true;

    public event Action<BaseMediator> OnOpenMenu; 

    public GameMenuMediator()
    {
    }

    protected override void OnInit()
    {
        ButtonPlay = GetChildGameObject("PlayButton");
        ButtonSettings = GetChildGameObject("ButtonSettings");
        buttonSettingsBackFrame = GetChildGameObject("ButtonSettingsBackFrame");
        // Applies the stored visibility to the buttons just found.
        SetSettingsVisible(settingsButtonVisibility);

		AttachButtonListener("PlayButton", OnStartPlay);
        AttachButtonListener("ButtonSettings", OpenSettings);

	    base.OnInit();
    }

    public void OpenSettings()
    {
        Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.Settings));
	}

    private void OnStartPlay()
	{
		Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.StageSelectionPvP));
    }

    public void CloseMenus()
    {
    }

    public void SetSettingsVisible(bool b)
    {
        settingsButtonVisibility = b;
        // Before OnInit these are null, so only the flag is updated.
        if (ButtonSettings != null)
        {
            ButtonSettings.SetActive(b);
        }
        if (buttonSettingsBackFrame != null)
        {
            buttonSettingsBackFrame.SetActive(b);
        }
    }
}
