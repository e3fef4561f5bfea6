/*
 * Declares a context told when a user connects, with both setups, and when friend IDs change.
 */
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Data;
using Drarorel.Multiplayer.Users;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Context
{
    public interface IUserAwareContext : IContext
    {
        void OnUserConnected(UserModel user, ConnectionSetup connectionSetup, GameContextSetup gameContextSetup);

        void OnFriendsUpdated(Collection<long> friendIDs);
    }
}
