using Drarorel.Collections;
using Drarorel.Multiplayer.Lobbies;
using Drarorel.Multiplayer.Lobbies.Services;
using Drarorel.Runtime.Services;

namespace Drarorel.Net.Services
{
    /// <summary>
    /// <para>Functionality of game lobby.</para>
    /// <para>This service controls the gamers lobby filling up to wait to start a game, allows up to 100 groups of 100 gamers to wait to start by a joint countdown in each group.</para>
    /// <para>The number of groups, the number of participants in each group, the waiting time for filling a lobby - customized in the settings of the interactor.</para>
    /// <para>Each lobby is individual for the game. By enabling the fifth parameter, the service will keep all lobbies in memory of server for all games, and then you can jump from one game to any other, providing that you will refer to the same server, that is assigned to User Session.</para>
    /// <para>Also, the service supports users to choose a game by selecting the onServerLobby option of the interactor, which is assigned by server according to its own criteria.</para>
    /// <para>Recommended in X,Y - split games where the time constraints of customers due to be there is a heavy load on the game rooms, as well as in applications where time is the value of the products (RTS, RPG-MMO game on scoring, TCG).</para>
    /// <para>To prevent "hanging" parties - you must use the LeaveAll method to automatically logout from all open parties.</para>
    /// </summary>
    public class LobbyService : ServiceBase, ILobbyService
    {
        /// <summary>
        /// Constructor LobbyService.
        /// </summary>
        public LobbyService()
        {
        }

        /// <summary>
        /// <para>Joining the user to the lobby.</para>
        /// <para>Upon entering the model of the party is returned, depending on the mode of entrance - after the countdown or immediately.</para>
        /// </summary>
        /// <param name="key">Lobby group ID</param>
        /// <param name="tokenID">User Token will determine if it is in the list of allowed to join the group parties. If the list is not used then tokenID = 'Public' is entered.
        /// <para>The client can filter his lobbies by tokenID.</para></param>
        /// <param name="mode">Manner in which the user joined the lobby. SERVER_RANDOM or SERVER_INVITE.
        /// <para>In SERVER_INVITE mode, information about the countdown game start must be displayed and after its expiration, start it. In SERVER_RANDOM mode, you should not show the time to start the game, and start it immediately.</para></param>
        /// <param name="props">The properties of a user that will be taken into account for
        /// admitting it to the party or not.</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public T Join<T>(string key, string tokenID, LobbyFlags mode, CustomTable props, CompletionHandler<T> completionHandler = null)
            where T : LobbyStateModel, new()
        {
            // Arguments go out in this order: key, tokenID, mode, props. Reordering them changes
            // what the server receives.
            return Invoke<T>("Lobby.Join", completionHandler, key, tokenID, mode, props);
        }

        /// <summary>
        /// Leaving the lobby.
        /// </summary>
        /// <param name="key">Lobby ID</param>
        /// <param name="tokenID">Must match the one specified in the Join method</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void Leave(string key, string tokenID, CompletionHandler<NullObject> completionHandler = null)
        {
            // The tokenID must be the one used for Join; the call passes it through unchanged.
            Invoke<NullObject>("Lobby.Leave", completionHandler, key, tokenID);
        }
    }
}
