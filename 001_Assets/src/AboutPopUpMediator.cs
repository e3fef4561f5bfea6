/// <summary>
/// Popup mediator that, on init, wires its CloseButton to destroy the popup.
/// </summary>
public class AboutPopUpMediator : BaseMediator
{
    protected override void OnInit()
    {
        base.OnInit();

        AttachButtonListener("CloseButton", Destroy);
    }
}
