/*
 * Switches between tab contents driven by child toggles. OnInit wires each toggle to OnTabSwitch,
 * sizes a slot array to match the prefab list, clamps StartIndex and activates the start tab.
 * Content is instantiated lazily the first time its tab is turned on. Turning a tab on or off
 * enables or disables its content, and OnTabSwitched fires only on a real change to a different
 * tab. A skip flag blocks the re-entrant call caused by setting a toggle from code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common.View.Mediators;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using UnityEngine;
using UnityEngine.UI;
using Logger = Drarorel.Diagnostics.Logger;

public class TabsMediator : BaseMediator
{
	[Header("Tabs Settings")]
	[SerializeField]
	private List<GameObject> TabsContentMediatorPrefabs = null;

	[SerializeField] protected int StartIndex = 0;

	protected List<Toggle> Buttons;
	protected TabMediator[] CreatedContent;
	protected Transform ButtonsParent;
	protected Transform ContentsParent;
	protected int tabIndex = 0;

	public TabMediator CurrentTab
	{
		get
		{
			// Returns the slot at tabIndex, which may still be null if that tab's content was
			// never created.
			if (CreatedContent.Any() == false || CreatedContent.Count() < tabIndex)
			{
				return null;
			}

			return CreatedContent[tabIndex];
		}
	}
	
	public int TabIndex
	{
		set
		{
			// Before OnInit, the value only becomes the start tab. After init, an out-of-range
			// value is ignored.
			if (inited)
			{
				if (value < CreatedContent.Length && value >= 0)
				{
					// The old tab is switched off and the new one on, and neither call dispatches
					// OnTabSwitched.
					OnTabSwitch(tabIndex, false, false);
					OnTabSwitch(value, true, false);
				}
			}
			else
			{
				StartIndex = value;
			}
		}
	}

	protected override void OnInit()
	{
		ButtonsParent = GetChildGameObject("ButtonsParent").transform;
		ContentsParent = GetChildGameObject("ContentsParent").transform;
		Buttons = ButtonsParent.GetComponentsInChildren<Toggle>().ToList();

		for (int i = 0; i < Buttons.Count; i++)
		{
			// Copying the index gives each listener its own value instead of the shared loop
			// variable.
			int buttonIndex = i;
			AttachToggleListener(Buttons[i].gameObject, (val) => OnTabSwitch(buttonIndex, val));
		}

		// Slots stay null until a tab is first shown.
		CreatedContent = new TabMediator[TabsContentMediatorPrefabs.Count];
		ContentsParent.gameObject.SetActive(false);
		base.OnInit();

		// Clamps the start tab into range; with 3 prefabs, 5 becomes 2 and -1 becomes 0.
		if (StartIndex >= CreatedContent.Length)
		{
			StartIndex = CreatedContent.Length - 1;
		}
		else if (StartIndex < 0)
		{
			StartIndex = 0;
		}

		// A value of -1 marks that no tab is active yet, so the first switch raises no
		// OnTabSwitched.
		tabIndex = -1;
		OnTabSwitch(StartIndex, true, false);
	}

	protected override void DoDestroy()
	{
		if (CreatedContent != null)
		{
			foreach (TabMediator tab in CreatedContent)
			{
				if (tab != null)
				{
					tab.Destroy();
				}
			}
		}

		base.DoDestroy();
	}
	
	protected virtual void AttachToggleListener(GameObject button, Action<bool> func)
	{
		Toggle toggle = button.GetComponent<Toggle>();
		if (toggle == null)
		{
			// Only logs; the next line still uses the missing component.
			Logger.WriteError("TabsMediator.AttachToggleListener", "The GameObject : " + button.name + " doesn't have Toggle component");
		}
		toggle.onValueChanged.AddListener((val) =>
		{
			// Analytics records only the toggle turning on, not off.
			if (val)
			{
				PoolAnalytics.HandleButtonClick(GetType(), button.name);
			}

			func(val);
		});
	}

	protected virtual void OnTabSwitch(int newIndex, bool value, bool dispatch = true)
	{
		// Setting isOn below fires this method again through the toggle listener; skip makes that
		// nested call return.
		if (skip) return;
		// The shared content parent follows the latest call, so switching any tab off hides it
		// until a tab is switched on.
		ContentsParent.gameObject.SetActive(value);
		if (value)
		{
			if (CreatedContent[newIndex] == null)
			{
				// If instantiation returns null, the slot stays empty and nothing is enabled.
				GameObject contentObject = InstantiateChild(TabsContentMediatorPrefabs[newIndex], ContentsParent);
				if (contentObject != null)
				{
					TabMediator tab = contentObject.GetComponent<TabMediator>();
					// The content learns its index before the OnTabCreated hook sees it.
					tab.TabIndex = newIndex;
					CreatedContent[newIndex] = tab;
					OnTabCreated(newIndex, tab);
				}
			}

			if (tabIndex >= 0)
			{
				// The event requires dispatch, a previously active tab and a different index.
				if (dispatch && OnTabSwitched != null && tabIndex != newIndex)
				{
					OnTabSwitched(newIndex);
				};
			}

			skip = true;
			// Syncs the toggle when the switch came from code, such as the TabIndex setter or
			// OnInit.
			Buttons[newIndex].isOn = true;
			skip = false;
			tabIndex = newIndex;
		}

		// Runs for both on and off, so switching off disables the tab's content too.
		TabMediator createdTab = CreatedContent[newIndex];
		if (createdTab != null)
		{
			createdTab.SetEnable(value);
		};
	}

	protected virtual void OnTabCreated(int index, TabMediator tab)
	{}

	private bool skip = false;
	
	public Action<int> OnTabSwitched;
	
	/// <summary>
	/// Forwards Reset to every tab already created; unopened tabs are skipped.
	/// </summary>
	public void Reset()
	{
		if (CreatedContent != null)
		{
			foreach (TabMediator tab in CreatedContent)
			{
				if (tab != null)
				{
					tab.Reset();
				}
			}
		}
	}
}
