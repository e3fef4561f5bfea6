/*
 * Lets a provider follow the user session: a user connecting with its connection and game context
 * setup, a user disconnecting, the session being released, and updated friend IDs.
 */
namespace Drarorel.Multiplayer.Providers {
	using Drarorel.Collections;
	using Drarorel.Data;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Context.Game;
	using Drarorel.Principal;
	
	public interface IUserAwareProvider {
		void OnSessionReleased(SessionReleasedMode type);

		void OnUserConnected(UserModel user, ConnectionSetup connectionSetup, GameContextSetup gameContextSetup);
		void OnUserDisconnected(UserModel user);
		void OnFriendsUpdated (Collection<long> friendIDs);
	}
}
