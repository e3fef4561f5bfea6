/*
 * Forwards each content request to the inherited Invoke under a fixed "Content." operation name,
 * passing along the optional completion handler and returning whatever Invoke yields as the
 * requested collection type. The four methods differ only in operation name and element type, so a
 * new content type needs one more method of the same shape.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Content;
using Drarorel.Runtime.Services;

namespace Drarorel.Multiplayer.Client
{
    public class ContentService: ServiceBase, IContentService
    {
        public Collection<ChatMessage> GetChatMessages(CompletionHandler<Collection<ChatMessage>> completionHandler = null)
        {
            return Invoke("Content.GetChatMessages", completionHandler);
        }
        
        public Collection<PlayerLevel> GetPlayerLevels(CompletionHandler<Collection<PlayerLevel>> completionHandler = null)
        {
            return Invoke("Content.GetPlayerLevels", completionHandler);
        }

        public Collection<PlayerRank> GetPlayerRanks(CompletionHandler<Collection<PlayerRank>> completionHandler = null)
        {
            return Invoke("Content.GetPlayerRanks", completionHandler);
        }

        public Collection<Minigame> GetMinigames(CompletionHandler<Collection<Minigame>> completionHandler = null)
        {
            return Invoke("Content.GetMinigames", completionHandler);
        }
    }
}
