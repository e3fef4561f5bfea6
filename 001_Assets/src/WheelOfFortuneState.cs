/*
 * Shows the wheel-of-fortune canvas with the top bar enabled and avatar icons hidden, then
 * destroys the wheel and disables the top bar on exit.
 */
using Assets.Scripts.Pool;

public class WheelOfFortuneState : AbstractViewState
{
	private WheelOfFortuneMediator wheel;

	private TopBarMediator topBarMed;

	public override void In()
	{
		Pool.UI.IsVisibleAvatarIcons = false;
		topBarMed = Pool.UI.GetInstance<TopBarMediator>(false);
		topBarMed.SetEnable(true);
		wheel = Pool.UI.ShowNewCanvas<WheelOfFortuneMediator>();
	}

	public override void Out()
	{
		wheel.Destroy();
		topBarMed.SetEnable(false);
	}
}
