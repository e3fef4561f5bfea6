/*
 * Trophy service: insert a trophy by its short ID, or list the trophies of a user by user ID.
 * TTrophy picks the UserTrophy subclass to build.
 */
namespace Drarorel.Multiplayer.Trophies.Services {
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Runtime.Services;
	
	public interface ITrophyService : IService {
		TTrophy Insert<TTrophy>(short trophyID, CustomTable props, CompletionHandler<TTrophy> completionHandler = null) where TTrophy : UserTrophy, new();
		Collection<TTrophy> GetTrohpies<TTrophy>(long userID, CustomTable props, CompletionHandler<TTrophy> completionHandler = null) where TTrophy : UserTrophy, new();
	}
}
