/// <summary>
/// Exposes button label strings built from ButtonsLoc; every read of Buttons or Dialogs creates a
/// new instance.
/// </summary>
public class Localization {
    public string ButtonOk { get { return Buttons.Ok.Build(); } }
    public string ButtonCancel { get { return Buttons.Cancel.Build(); } }
    public string ButtonBack { get { return Buttons.Back.Build(); } }

    public ButtonsLoc Buttons { get { return new ButtonsLoc(); } }
    public DialogsLog Dialogs { get { return new DialogsLog(); } }
}
