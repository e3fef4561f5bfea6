
/// <summary>
/// Minimal pop-up whose CloseButton child simply destroys it.
/// </summary>
public class FeedbackPopUpMediator : BaseMediator {
	protected override void OnInit() {
		base.OnInit ();
		AttachButtonListener("CloseButton", Destroy);
	}
}
