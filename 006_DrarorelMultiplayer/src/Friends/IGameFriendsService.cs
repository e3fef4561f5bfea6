/*
 * Extends IFriendsService with GetFriends, which returns a collection of GameFriend.
 */
using Drarorel.Multiplayer.Friends.Services;

using Drarorel.Collections;



namespace Drarorel.Multiplayer.Friends

{
	public interface IGameFriendsService : IFriendsService

	{

		Collection<GameFriend> GetFriends();

	}

}
