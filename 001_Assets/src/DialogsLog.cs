/*
 * Builds slash-separated localization keys for dialog pop-ups in a fluent style. The constructor
 * seeds PopUps/DialogPopUp, and each dialog property appends its name and returns the same
 * instance. Header or one of the Message methods then appends the final part and calls Build. For
 * example, new DialogsLog().SellCue.Header() gives PopUps/DialogPopUp/SellCue/Header.
 */
using Drarorel.SDK.Utilities;

public class DialogsLog : LocalizationBase
{
    public DialogsLog()
    {
        Segments.Add("PopUps");
        Segments.Add("DialogPopUp");
    }
    
    /// <summary>
    /// Nothing here clears Segments, so each call on the same instance extends the path; calling
    /// Header() then Message() yields a key ending in Header/Message.
    /// </summary>
    public string Header()
    {
        Segments.Add("Header");

        return Build();
    }
    
    public string Message()
    {
        Segments.Add("Message");

        return Build();
    }

    public string Message2()
    {
        Segments.Add("Message2");

        return Build();
    }

    public string Message3()
    {
        Segments.Add("Message3");

        return Build();
    }
    
    /// <summary>
    /// Like each dialog property here, this appends one segment and returns this for chaining.
    /// </summary>
    public DialogsLog NoCollectionForPlay
    {
        get
        {
            Segments.Add("NoCollectionForPlay");
            
            return this;
        }
    }
    
    public DialogsLog SellCue
    {
        get
        {
            Segments.Add("SellCue");
            
            return this;
        }
    }
    
    public DialogsLog GiveUp
    {
        get
        {
            Segments.Add("GiveUp");
            
            return this;
        }
    }

    public DialogsLog TutorialStepEnd
    {
        get
        {
            Segments.Add("TutorialStepEnd");

            return this;
        }
    }
    
    public DialogsLog PurchaseConfirmation
    {
        get
        {
            Segments.Add("PurchaseConfirmation");

            return this;
        }
    }
    
    public DialogsLog FacebookDisconnect
    {
        get
        {
            Segments.Add("FacebookDisconnect");

            return this;
        }
    }
    
    public DialogsLog OpponentLeftLobby
    {
        get
        {
            Segments.Add("OpponentLeftLobby");

            return this;
        }
    }
    
    public DialogsLog Disconnected
    {
        get
        {
            Segments.Add("Disconnected");

            return this;
        }
    }
    
    public DialogsLog NoPlayer
    {
        get
        {
            Segments.Add("NoPlayer");

            return this;
        }
    }
    
    public DialogsLog Default
    {
        get
        {
            Segments.Add("Default");
            
            return this;
        }
    }
}

/// <summary>
/// Builds button keys under Buttons. Ok, Cancel and Back return the builder for the caller to
/// Build; for example, new ButtonsLoc().Ok.Build() gives Buttons/OK.
/// </summary>
public class ButtonsLoc : LocalizationBase
{
    public ButtonsLoc()
    {
        Segments.Add("Buttons");
    }

    public LocalizationBase Ok
    {
        get
        {
            Segments.Add("OK");
            return this;
        }
    }

    public LocalizationBase Cancel
    {
        get
        {
            Segments.Add("Cancel");
            return this;
        }
    }

    public LocalizationBase Back
    {
        get
        {
            Segments.Add("Back");
            return this;
        }
    }

    /// <summary>
    /// Unlike the other buttons, this property builds the key itself and returns the string.
    /// </summary>
    public string HelpAndSupport
    {
        get
        {
            Segments.Add("HelpAndSupport");
            return Build();
        }
    }
}
