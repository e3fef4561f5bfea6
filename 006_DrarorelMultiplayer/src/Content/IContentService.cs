/*
 * Declares a service for fetching chat messages, player levels, player ranks and minigames. Each
 * getter returns a collection and takes an optional completion handler typed to that same
 * collection.
 */
using Drarorel.Collections;
using Drarorel.Runtime.Services;

namespace Drarorel.Multiplayer.Content
{
    public interface IContentService : IService
    {
        Collection<ChatMessage> GetChatMessages(CompletionHandler<Collection<ChatMessage>> completionHandler = null);
        Collection<PlayerLevel> GetPlayerLevels(CompletionHandler<Collection<PlayerLevel>> completionHandler = null);
        Collection<PlayerRank> GetPlayerRanks(CompletionHandler<Collection<PlayerRank>> completionHandler = null);
        Collection<Minigame> GetMinigames(CompletionHandler<Collection<Minigame>> completionHandler = null);
    }
}
