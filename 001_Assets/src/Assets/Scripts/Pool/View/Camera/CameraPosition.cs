/*
 * Values are fixed at 0 to 5, so each camera position keeps its integer; Default is 0.
 */
namespace Assets.Scripts.Pool.View.Camera
{
	public enum CameraPosition
	{
		Default = 0,
        Vault = 1,
        StageSelection = 2,
        Profile = 3,
        Cues = 4,
		AfterMatch = 5
	}
}
