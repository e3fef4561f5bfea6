/*
 * User service: read another user's base record or full user by ID, and read the private profile
 * with chosen includes. It also changes the avatar, home location, public and private profile and
 * custom properties. SetAccount takes the current and a new network identifier with connect
 * settings flags and returns a ConnectState.
 */
namespace Drarorel.Multiplayer.Users.Services {
	using Drarorel.Collections;
	using Drarorel.Multiplayer;
	using Drarorel.Multiplayer.Channels;
	using Drarorel.Multiplayer.Channels.Results;
	using Drarorel.Multiplayer.Locations;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Runtime.Services;
	
	public interface IUserService : IService	{
		UserBase GetBase(long userID, CompletionHandler<UserBase> completionHandler = null);
		UserPrivateProfile GetProfilePrivate(CustomTable includes, CompletionHandler<UserPrivateProfile> completionHandler = null);
		User GetUser(long userID, CompletionHandler<User> completionHandler = null);
		void SetAvatar(string avatar, CustomTable props, CompletionHandler<NullObject> completionHandler = null);
		void SetHomeLocation(HomeLocation homeLocation, CompletionHandler<NullObject> completionHandler = null);
		void SetProfile(UserProfile value, CompletionHandler<NullObject> completionHandler = null);
		void SetProfilePrivate(UserPrivateProfile value, CompletionHandler<NullObject> completionHandler = null);
		ConnectState SetAccount(NetworkIdentifier nid, NetworkIdentifier newNid, ConnectSettingsFlags flags, CompletionHandler<ConnectState> completionHandler = null);
		void SetProperties(CustomTable props, CompletionHandler<NullObject> completionHandler = null);
	}
}
