/*
 * Game context base that loads cached game and user data at startup and hands connection events to
 * pluggable handlers. Init restores the stored game and user for the current platform id, and
 * replaces either one with a fresh instance if loading throws. The connect overrides forward to
 * the IUserConnectErrorHandler and IUserStateHandler obtained from InstanceProvider.
 * UpdateConnectionSetup lets the social provider for the setup's network refresh it. It falls back
 * to the given setup, or to a new one built from PreferencesBase.NidPowerguest.
 */
using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Context.Game;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Users;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Runtime.Events;
using Drarorel.Runtime.Services;
using Drarorel.SDK.Providers;
using Drarorel.SDK.Runtime;
using Drarorel.SDK.Runtime.StateHandling;
using Drarorel.SDK.Runtime.StateHandling.ErrorHandling;
using Drarorel.Serialization;
using Drarorel.Data.Persisted;

namespace Drarorel.SDK
{
    public abstract class GameContextSdk<TUser, TGame, TEventConsumer, TGameProfile, TProduct, TTrophy> : GameContext<TUser, TGame, TEventConsumer, TGameProfile, TProduct, TTrophy>
        where TUser : UserModel, new()
        where TGame : ClientGame<TGameProfile, TProduct, TTrophy>, new()
        where TEventConsumer : EventConsumer<TUser>, new()
        where TGameProfile : ISerializable, new()
        where TProduct : GameProduct, new()
        where TTrophy : GameTrophy, new()
    {
        protected GameContextSdk()
            : base()
        {
        }

        public override void Init()
        {
            // In the editor nothing is loaded, and the game and user set up by the base class stay
            // as they are.
            if(GameEnvironment.IsEditor)
                return;

            CleanLocalSettings();
            // Game and user load in separate try blocks, so a failure in one still lets the other
            // load.
            try
            {
                TGame storedGame = GameEnvironment.GetGame<TGame, TGameProfile, TProduct, TTrophy>(GameEnvironment.GetCurrentDrarorelPlatformId());
                // Merges the stored data into the existing game object instead of replacing the
                // reference.
                game.Update(storedGame);
            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex, "GameContextSdk.Init", "Error updating game object data from stored game data!");
                // On failure the game is replaced by a new empty instance rather than keeping
                // partly updated data.
                game = System.Activator.CreateInstance<TGame>();
            }

            try
            {
                TUser user = GameEnvironment.GetUser<TUser>(GameEnvironment.GetCurrentDrarorelPlatformId());
                this.user.Update(user, null);
            }
            catch (System.Exception ex)
            {
                Logger.WriteError(ex, "GameContext.OnApplicationStart", "Error loading user object data from storage.");
                // Same fallback as for the game: a new empty user replaces the current one.
                this.user = System.Activator.CreateInstance<TUser>();
            }
        }

        #region Connect

        protected override bool UserConnectErrorState(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, Drarorel.Data.ConnectionSetup connectionSetup)
        {
            // Whether the status counts as a connect error is decided by the registered
            // IUserConnectErrorHandler.
            return InstanceProvider.Get<IUserConnectErrorHandler>().UserConnectErrorState(connectionStatus, args, connectionSetup);
        }

        protected override void OnUserConnectError(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, Drarorel.Data.ConnectionSetup connectionSetup)
        {
            InstanceProvider.Get<IUserConnectErrorHandler>().OnUserConnectError(connectionStatus, args, connectionSetup);
        }

        protected override void OnUserConnected(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, Drarorel.Data.ConnectionSetup connectionSetup, bool newSession)
        {
            InstanceProvider.Get<IUserStateHandler>().OnUserConnected(connectionSetup);
        }

        protected override Drarorel.Data.ConnectionSetup UpdateConnectionSetup(Drarorel.Data.ConnectionSetup connectionSetup)
        {
            // With no setup to refresh, a new one is created from PreferencesBase.NidPowerguest.
            if(connectionSetup == null)
                return Drarorel.Data.ConnectionSetup.Create(PreferencesBase.NidPowerguest);

            try         
            {
                var social = ProviderContainer.GetSocial(connectionSetup.NetworkIdentifier.Network);
                // A network with no social provider keeps its setup unchanged.
                if(social == null)
                {
                    return connectionSetup;
                }

                var res = social.UpdateConnectionSetup(connectionSetup);

                if(res.HasRuntimeError)
                {
                    // An invalidated token makes the setup get replaced by a new one from
                    // PreferencesBase.NidPowerguest; any other error is logged and the old setup
                    // is kept.
                    if(res.RuntimeErrorType == Drarorel.Multiplayer.Providers.Models.SocialProviderErrorTypes.TokenInvalidated)
                    {
                        return Drarorel.Data.ConnectionSetup.Create(PreferencesBase.NidPowerguest);
                    }

                    Logger.WriteRuntimeError(res.RuntimeError, res.ServiceError);
                    return connectionSetup;
                }
                // A call with neither result nor error leaves the setup unchanged.
                if(!res.HasResult)
                    return connectionSetup;
                // The as cast yields null if the result is not a ConnectionSetup.
                return res.Result as Drarorel.Data.ConnectionSetup;
            }
            catch (System.Exception ex)
            {
                // Exceptions from the provider are logged, and the original setup is returned
                // below.
                Logger.WriteError(ex, "GameContextBase.UpdateConnectionSetup");
            }
            return connectionSetup;
        }

        #endregion

        #region Private methods
        private void CleanLocalSettings()
        {
        }
        #endregion
    }
}
