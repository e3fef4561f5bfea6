/*
 * Friend service: add or remove a friend by user ID and list friends, building each as TFriend, a
 * Friend subclass with a parameterless constructor.
 */
namespace Drarorel.Multiplayer.Users.Services {
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Runtime.Services;
	
	public interface IUserFriendService : IService	{
		void Insert(long userID, CompletionHandler<NullObject> completionHandler = null);
		void Remove(long userID, CompletionHandler<NullObject> completionHandler = null);
		
		Collection<TFriend> GetFriends<TFriend>(CompletionHandler<TFriend> completionHandler = null) where TFriend : Friend, new();
	}
}
