using System;
using Drarorel.Multiplayer.Users;

namespace Drarorel.Multiplayer.Friends
{
	/// <summary>
	/// A friend of the pool player as the Friends service and the social plugin list them.
	/// </summary>
	[Serializable]
	public class GameFriend : UserFriend
	{
		public GameFriend()
		{
		}

		public GameFriend(UserBase user)
			: base(user)
		{
		}
	}
}
