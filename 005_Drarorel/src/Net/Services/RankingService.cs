/*
 * Requests ranking tables through the inherited Invoke. Both methods take the same arguments in
 * the fixed order scoreboard, period, page, pageSize and props. They differ only in the operation
 * name: "Ranking.GetFriendsTable" or "Ranking.GetTable". TRank must implement IRankEntry and have
 * a parameterless constructor.
 */
using System;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Rankings;
using Drarorel.Multiplayer.Rankings.Results;
using Drarorel.Multiplayer.Rankings.Services;
using Drarorel.Net.Services;
using Drarorel.Runtime.Services;
using Drarorel.Collections;

namespace Drarorel.Net.Services
{
        public class RankingService : ServiceBase, IRankingService {
/// <summary>
/// page and pageSize are forwarded unchanged, with no range check here.
/// </summary>
public Drarorel.Multiplayer.Rankings.Results.RankingTable<TRank> GetFriendsTable<TRank>(System.String  scoreboardID, Drarorel.Multiplayer.Games.PeriodType  period, System.Int32  page, System.Int32  pageSize, Drarorel.Collections.CustomTable  props, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Rankings.Results.RankingTable<TRank>>  completionHandler = null) where TRank : Drarorel.Multiplayer.Rankings.IRankEntry, new()  {
            return Invoke<Drarorel.Multiplayer.Rankings.Results.RankingTable<TRank>>("Ranking.GetFriendsTable", completionHandler, new System.Object[] { scoreboardID, period, page, pageSize, props });
        }

        public Drarorel.Multiplayer.Rankings.Results.RankingTable<TRank> GetTable<TRank>(System.String  scoreboardID, Drarorel.Multiplayer.Games.PeriodType  period, System.Int32  page, System.Int32  pageSize, Drarorel.Collections.CustomTable  props, Drarorel.Runtime.Services.CompletionHandler<Drarorel.Multiplayer.Rankings.Results.RankingTable<TRank>>  completionHandler = null) where TRank : Drarorel.Multiplayer.Rankings.IRankEntry, new()  {
            return Invoke<Drarorel.Multiplayer.Rankings.Results.RankingTable<TRank>>("Ranking.GetTable", completionHandler, new System.Object[] { scoreboardID, period, page, pageSize, props });
        }
    }
}
