/*
 * Extends IGameContext with generic getters for the current user model and the client game, plus
 * session restore and setting the user's language by code.
 */
using Drarorel.Context;
using Drarorel;
using Drarorel.Data;
using Drarorel.Multiplayer.Users;
using Drarorel.Context.Game;
using Drarorel.Runtime.Services;
using Drarorel.Multiplayer.Payments;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Payments.Results;
using Drarorel.Collections;

namespace Drarorel.Context.Game
{
    public interface IGameContextMultiplayer : IGameContext
    {
        TUser GetUser<TUser>() where TUser : UserModel;

        /// <summary>
        /// TGame must be a class implementing IClientGame, the same contract that ClientGame
        /// exposes.
        /// </summary>
        TGame GetGame<TGame>() where TGame : class, IClientGame;

        IClientGame ClientGame { get; }

        bool RestoreSession();

        void SetUserLanguage(string languageCode);
    }

}
