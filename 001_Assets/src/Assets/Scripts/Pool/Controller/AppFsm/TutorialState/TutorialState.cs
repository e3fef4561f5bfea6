/*
 * Eight tutorial steps in declared order, from Prolog, which is zero and the default, to Epilog.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.TutorialState
{
	public enum TutorialState
	{
		Prolog,
		ExplainingShot,
		ShotPlayback,
		ShotSkip,
		ExplainingShot2,
		Shot2Playback,
		Shot2Skip,
		Epilog
	}
}
