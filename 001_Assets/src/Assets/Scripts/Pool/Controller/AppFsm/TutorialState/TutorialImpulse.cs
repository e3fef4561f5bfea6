/*
 * Has only the Dummy member, so every value of this type is Dummy.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.TutorialState
{
	public enum TutorialImpulse
	{
		Dummy
	}
}
