/*
 * Lets a provider be handed the client game object.
 */
namespace Drarorel.Multiplayer.Providers {
	using Drarorel.Data;

	public interface IGameAwareProvider {
		void OnGameReceived(IClientGame game);
	}
}
