/*
 * Four wheel-of-fortune states; Prepared is zero and therefore the default value.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortune
{
	public enum WheelOfFortuneState
	{
		Prepared,
		Rolling,
		ClaimingReward,
		BuyingInProgress
	}
}
