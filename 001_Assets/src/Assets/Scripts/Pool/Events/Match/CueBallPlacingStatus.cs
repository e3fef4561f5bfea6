/*
 * Four cue-ball placing phases; Started is zero, so an unset value reads as Started, not
 * NotInPlacementMode.
 */
namespace Assets.Scripts.Pool.Events.Match
{
	public enum CueBallPlacingStatus
	{
        Started,
        Moving,
        Finished,
        NotInPlacementMode
	}
}
