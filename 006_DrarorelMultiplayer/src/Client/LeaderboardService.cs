/*
 * Requests the player's rank position through the inherited Invoke as
 * "Leaderboard.GetPlayersRankPosition" and returns its result as Item32.
 */
using Drarorel.Multiplayer.Leaderboards;
using Drarorel.Runtime.Services;

namespace Drarorel.Multiplayer.Client
{
    public class LeaderboardService : ServiceBase, ILeaderboardService
    {
        public Item32 GetPlayersRankPosition(CompletionHandler<Item32> completionHandler = null)
        {
            return Invoke("Leaderboard.GetPlayersRankPosition", completionHandler);
        }
    }
}
