namespace Drarorel.ClientSDK
{
    using Drarorel.Collections;
    using Drarorel.Data;
    using Drarorel.Multiplayer.Games;
    using Drarorel.Multiplayer.Users;
    using Drarorel.Runtime.Events;
    using Drarorel.SDK;

    /// <summary>
    /// The game context an application gets when it does not make its own: the SDK game context
    /// with the framework's own user, game and event types and a plain table as game profile.
    /// </summary>
    public class GameContextDefault : GameContextSdk<UserModel, ClientGame<CustomTable, GameProduct, GameTrophy>, EventConsumer<UserModel>, CustomTable, GameProduct, GameTrophy>
    {
        protected override UserModel CreateEmptyUser()
        {
            return new UserModel();
        }

        protected override ClientGame<CustomTable, GameProduct, GameTrophy> CreateEmptyGame()
        {
            return new ClientGame<CustomTable, GameProduct, GameTrophy>();
        }

        protected override void OnGameReceived()
        {
        }

        protected override void OnGameReceivedError()
        {
        }

        protected override void OnUserDisconnected(ConnectionSetup connectionSetup, UserModel user)
        {
        }
    }
}
