/*
 * A general modal dialog whose content is set through property setters. Each setter stores the
 * value and writes it into a child text field found by name; the optional message fields are
 * activated only when given non-empty text. The Buttons setter picks one of three button groups by
 * array length and wires each button to its callback. CloseWithDefaultAction runs the first
 * default button's callback and then destroys the dialog.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using Drarorel.ClientSDK.Localization;
using UnityEngine.UI;

public class DialogPopUpMediator : BaseMediator, IModalPopUp
{
    string header;
    string message;

    /// <summary>
    /// Applied when Message is set, so it must be assigned before Message to take effect.
    /// </summary>
    public Dictionary<string, string> MessageLocalTokens;

	string message2;
    string message3;
    private ButtonProperties[] buttons;
    private bool localize;
    public virtual ModalPopUpSeverity Severity { get { return ModalPopUpSeverity.Low; } }

	protected override void PreInit()
	{
		base.PreInit();
        // If there is no UI or special parent, UIParent keeps whatever the base PreInit set.
        if (Assets.Scripts.Pool.Pool.UI == null || Assets.Scripts.Pool.Pool.UI.SpecialPopUpParent == null) return;

        UIParent = Assets.Scripts.Pool.Pool.UI.SpecialPopUpParent.transform;
    }

    public string Header
    {
        get { return header; }
        set
        {
            header = value;
            // Written even when the value is null or empty.
            GetTextField("HeaderText").text = header;
        }

    }

    public string Message
    {
        get { return message; }
        set
        {
			message = value;
			
			var textField = GetLocTextField("MsgText");
			// A null or empty message leaves the text field untouched and not activated.
			if(!string.IsNullOrEmpty(message))
			{
				textField.text = message;
	            textField.SetLocalTokenValues(this.MessageLocalTokens);

                textField.gameObject.SetActive(true);
            }
		}
    }

	public string Message2
	{
		get { return message2; }
		set 
		{
			message2 = value;
			if(!string.IsNullOrEmpty(message2))
			{
	            var textField = GetTextField("MsgText2");
				textField.gameObject.SetActive(true);
				textField.text = message2;
			}
		}
	}
	
	public string Message3
	{
		get { return message3; }
		set 
		{
			message3 = value;
			if(!string.IsNullOrEmpty(message3))
			{
	            var textField = GetTextField("MsgText3");
				textField.gameObject.SetActive(true);
				textField.text = message3;
			}
		}
	}

	/// <summary>
	/// A coin amount, shown in the dialog's coins text once set.
	/// </summary>
	public long CoinsAmount
	{
		set
		{
			var textField = GetTextField("TextCoinsAmount");
			textField.gameObject.SetActive(true);
			textField.text = value.ToString();
		}
	}

	public ButtonProperties[] Buttons
    {
        get { return buttons; }
        set
        {
            buttons = value;

			// Listeners are removed before the new ones are attached below.
			RemoveListeners();
            
            // An empty array activates no group. Arrays longer than three show only their first
            // three buttons.
            if (buttons.Length == 1)
            {
                GetChildGameObject("b1").SetActive(true);
				InitButton("b1b1", buttons[0]);
		    }            
            else if (buttons.Length == 2)
            {
                GetChildGameObject("b2").SetActive(true);
				InitButton("b2b1", buttons[0]);
                InitButton("b2b2", buttons[1]);
		    }            
            else if (buttons.Length >= 3)
            {
                GetChildGameObject("b3").SetActive(true);
                InitButton("b3b1", buttons[0]);
                InitButton("b3b2", buttons[1]);
                InitButton("b3b3", buttons[2]);
            }
        }
    }

    public bool Localize
    {
        get { return localize; }
        set
        {
            localize = value;

            // GetComponents reads only components on the UI object itself, not on its children.
            var locTextFields = UI.GetComponents<LocalizableText>();

            foreach (var item in locTextFields)
            {
                item.Localizable = value;
            }
        }

    }

    

    void InitButton(string buttonName, ButtonProperties b)
    {
		GetChildGameObject(buttonName).transform.Find ("Text").GetComponent<Text> ().text = b.Label;

        // A null callback makes the button just close the dialog. With CloseDialog false, the
        // callback runs and the dialog stays open.
        if (b.CallBack != null)
        {
            if (b.CloseDialog)
                AttachButtonListener(buttonName, () => ClickWithClose(b.CallBack));
            else
                AttachButtonListener(buttonName, () => b.CallBack());
        }
        else
        {
            AttachButtonListener(buttonName, Destroy);
        }
    }

    void ClickWithClose(Action a)
    {
        // The dialog is destroyed before the callback runs.
        Destroy();
        a();
    }


    public void CloseWithDefaultAction()
	{
		// Only the first default button's callback runs. The dialog is destroyed even when no
		// button is marked default.
		foreach(ButtonProperties b in buttons)
		{
			if(b.IsDefault)
			{
				if (b.CallBack != null)
					b.CallBack();
				break;
			}
		}
		Destroy();
	}

}

public class ButtonProperties
{
	public string Label;
	public Action CallBack;
	public bool IsDefault;
    /// <summary>
    /// Defaults to true, so buttons with a callback close the dialog unless this is cleared.
    /// </summary>
    public bool CloseDialog = true;
}
