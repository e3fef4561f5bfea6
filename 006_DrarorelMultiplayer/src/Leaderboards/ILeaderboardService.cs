/*
 * Declares a service that reports the player's rank position as an Item32.
 */
using Drarorel.Runtime.Services;

namespace Drarorel.Multiplayer.Leaderboards
{
    public interface ILeaderboardService : IService
    {
        Drarorel.Item32 GetPlayersRankPosition(CompletionHandler<Drarorel.Item32> completionHandler = null);
    }
}
