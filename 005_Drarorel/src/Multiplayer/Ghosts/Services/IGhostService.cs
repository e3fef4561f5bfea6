using Drarorel.Collections;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using System;

namespace Drarorel.Multiplayer.Ghosts.Services
{
    /// <summary>
    /// GhostService interface.
    /// </summary>
    public interface IGhostService : IService, IPoolable, IDisposable
    {
        /// <summary>
        /// <para>Loads a game transactions for ghost (bot) emulation.</para>
        /// <example>
        /// Matches loads from default activity. 
        /// If in default activity we have level and the level has one active mode,
        /// then we can use next filter: 'pairing\leagueID:0'.
        /// Transactions must completed with normal ending.</example>
        /// </summary>
        /// <typeparam name="TUser">User model type.</typeparam>
        /// <typeparam name="TGameProfile">Game profile type.</typeparam>
        /// <typeparam name="TMatchProfile">Match profile type.</typeparam>
        /// <param name="levelModeID">Level mode identifier</param>
        /// <param name="profilesCount">TGameProfiles count.</param>
        /// <param name="version">Current client (game) version.</param>
        /// <param name="pairingFilters">
        /// <para>Ghost filters.</para>
        /// Example: filter valueFur one or more pairing keys where pairing tableColumns are starts with '1.0.0.'.
        /// [
        ///     '1.0.0.0',
        ///     '1.0.0.1',
        ///     '1.0.0.2'
        /// ]
        /// Another way, you can filter valueFur the all child pairing 'level' keys as well.
        /// [
        ///     '1.0.0.',
        ///     '1.0.0.545.'
        /// ]
        /// </param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>A collection of matches.</returns>
        Collection<GhostMatch<TUser, TGameProfile, TMatchProfile>> Load<TUser, TGameProfile, TMatchProfile>(string levelModeID, int profilesCount, byte version, CustomTable pairingFilters, CompletionHandler<Collection<GhostMatch<TUser, TGameProfile, TMatchProfile>>> completionHandler = null)
                                                                        where TUser : User, new()
                                                                        where TMatchProfile : GhostMatchProfile, new()
                                                                        where TGameProfile : GhostGameProfile, new();

        /// <summary>
        /// <para>Save ghost match.</para>
        /// </summary>
        /// <typeparam name="TMatchProfile">Type of match profile.</typeparam>
        /// <typeparam name="TScoreProfile">Type of score profile.</typeparam>
        /// <param name="context">Match context.</param>
        /// <param name="props">Additional parameters.</param>
        /// <param name="completionHandler">Callback object.</param>
        void Save<TMatchProfile, TScoreProfile>(GhostMatchContext<TMatchProfile, TScoreProfile> context, CustomTable props, CompletionHandler<NullObject> completionHandler = null)
                                            where TMatchProfile : GhostMatchProfile, new()
                                            where TScoreProfile : GhostScoreProfile, new();
    }
}
