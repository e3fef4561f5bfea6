using Drarorel.Data;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime.Events;
using Drarorel.Serialization;

namespace Drarorel.Context.Game
{
    /// <summary>
    /// Base of a game's own context: the SDK game context (stored game and user data, connect
    /// handlers) bound to the game's user, game, event consumer, profile, product and trophy types.
    /// </summary>
    public abstract class GameContextBase<TUser, TGame, TEventConsumer, TGameProfile, TProduct, TTrophy> : Drarorel.SDK.GameContextSdk<TUser, TGame, TEventConsumer, TGameProfile, TProduct, TTrophy>
        where TUser : UserModel, new()
        where TGame : ClientGame<TGameProfile, TProduct, TTrophy>, new()
        where TEventConsumer : EventConsumer<TUser>, new()
        where TGameProfile : ISerializable, new()
        where TProduct : GameProduct, new()
        where TTrophy : GameTrophy, new()
    {
        protected GameContextBase()
            : base()
        {
        }
    }
}
