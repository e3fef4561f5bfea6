/*
 * Player states within a match, where None is 0 and so the enum's default value.
 */
namespace Drarorel.Multiplayer.Matches

{
	public enum MatchPlayerState

	{

		None,

		Live,

		Playing,

		Finished,

		Left,

	}

}
