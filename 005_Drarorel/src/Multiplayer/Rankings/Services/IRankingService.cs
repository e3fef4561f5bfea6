/*
 * Ranking service that reads one page of a scoreboard, either overall or limited to friends, for a
 * period, with page number and page size. TRank picks the entry type, which must be an IRankEntry
 * with a parameterless constructor.
 */
namespace Drarorel.Multiplayer.Rankings.Services {
	using Drarorel.Collections;
	using Drarorel.Multiplayer;
	using Drarorel.Multiplayer.Games;
	using Drarorel.Multiplayer.Rankings.Results;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Runtime.Services;
	
	public interface IRankingService : IService	{
		RankingTable<TRank> GetFriendsTable<TRank>(string scoreboardID,  PeriodType period, int page, int pageSize, CustomTable props, CompletionHandler<RankingTable<TRank>> completionHandler = null) where TRank : IRankEntry, new();
		RankingTable<TRank> GetTable<TRank>(string scoreboardID, PeriodType period, int page, int pageSize, CustomTable props, CompletionHandler<RankingTable<TRank>> completionHandler = null) where TRank : IRankEntry, new();
	}
}
