/*
 * Links the pool game to the platform's client SDK. DrarorelPlatformContext creates the game's
 * empty user and game objects and registers handlers for server notices. Each notice goes through
 * HandleEvent, which queues the consumer's handler on the main-thread dispatcher. When a user
 * connects, it parses the profile and the owner's products, then dispatches a logged-in event and
 * asks for the rank position. DrarorelPlatformEventConsumer turns those notices, and the user,
 * game and application changes from its base, into the game's events on the controller's event
 * router or the observer. Coin and cash changes carry a reason mapped from the server's action id.
 */
using System;
using Drarorel;
using Drarorel.ClientSDK;
using Drarorel.Context.Game;
using Drarorel.Data;
using Drarorel.Framework;
using Drarorel.Net;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.DailyChallenges;
using Drarorel.Multiplayer.Events;
using Drarorel.Multiplayer.Gambling;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Games.Events;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Products.Events;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Channels.Events;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.DailyChallange;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Events;


namespace Assets.Scripts.Pool.Service.DrarorelPlatform
{
    /// <summary>
    /// Holds the pool game's connection to the platform. It binds the game's user, game, profile,
    /// product and trophy types and routes server notices to DrarorelPlatformEventConsumer.
    /// </summary>
    public class DrarorelPlatformContext : GameContextBase<PoolGameUser, ClientGame<GameProfile, GameProduct, GameTrophy>, DrarorelPlatformEventConsumer, GameProfile, GameProduct, GameTrophy>
    {
        NetworkIdentifier _lastUnpairedGuest = null;

        public DrarorelPlatformContext()
        {
            // The parser is created here, so it already exists when the connection callback calls
            // ParseProfile and ParseUserAndProducts.
            this.ProfileParser = new DrarorelPlatformProfileParser();
        }

        public DrarorelPlatformProfileParser ProfileParser { get; private set; }

        /// <summary>
        /// Typed shortcut over the base class's GetRoomManager, so callers get a
        /// PlatformRoomManager without casting.
        /// </summary>
        public PlatformRoomManager RoomManager
        {
            get { return GetRoomManager<PlatformRoomManager>(); }
        }


        /// <summary>
        /// Moves a notice from the SDK's callback onto the main thread by handing a closure over
        /// handler and data to the dispatcher. The catch logs errors raised while scheduling, so
        /// they don't propagate back into the SDK callback.
        /// </summary>
        void HandleEvent<TEventData>(Action<TEventData> handler, TEventData data)
        {
            try
            {
                ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
                {
                    handler(data);
                });

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Each registration ties an event id to its payload type and the consumer method that
        /// receives it. The first lambda argument is ignored. The daily challenge notice takes its
        /// id from DailyChallengesEventIdentifier rather than EventIdentifier.
        /// </summary>
        protected override void OnRegisterEvents()
        {
            this.RegisterEvent<UserStatsChangeEventData>(EventIdentifier.UserStatsChange, (t, data) => HandleEvent(eventConsumer.OnUserStatsChange, data));
            this.RegisterEvent<XPChangeEventData>(EventIdentifier.XPChange, (t, data) => HandleEvent(eventConsumer.OnXpChange, data));
            this.RegisterEvent<FreeCoinsState>(EventIdentifier.FreeCoinsStateChange, (t, data) => HandleEvent(eventConsumer.OnFreeCoinsStateUpdate, data));
            this.RegisterEvent<AttractivityChangeEventData>(EventIdentifier.AttractivityChange, (t, data) => HandleEvent(eventConsumer.OnAttractivityChange, data));
            this.RegisterEvent<StarsChangeEventData>(EventIdentifier.StarsChange, (t, data) => HandleEvent(eventConsumer.OnStarsChange, data));
            this.RegisterEvent<UserProductChangeEventData>(EventIdentifier.UserProductChange, (t, data) => HandleEvent(eventConsumer.OnUserProductChange, data));
            this.RegisterEvent<OfferScreenEventData>(EventIdentifier.OfferScreenTriggered, (t, data) => HandleEvent(eventConsumer.OnScreenOfferTriggered, data));
            this.RegisterEvent<UserProductsEventData<UserProduct>>(EventIdentifier.NewUserProduct, (t, data) => HandleEvent(eventConsumer.OnNewUserProduct, data));
            this.RegisterEvent<DailyChallengeProgress>(DailyChallengesEventIdentifier.DailyChallengeUpdateMsgr, (t, data) => HandleEvent(eventConsumer.OnDailyChallengeUpdate, data));
        }

        /// <summary>
        /// Factory the base class calls to get a blank user of the game's own user type.
        /// </summary>
        protected override PoolGameUser CreateEmptyUser()
        {
            return new PoolGameUser();
        }

        /// <summary>
        /// Factory for the blank game object, built with the same profile, product and trophy types
        /// the context is declared with.
        /// </summary>
        protected override ClientGame<GameProfile, GameProduct, GameTrophy> CreateEmptyGame()
        {            
            return new ClientGame<GameProfile, GameProduct, GameTrophy>();
        }

        protected override void OnGameReceived()
        {            
        }

        protected override void OnGameReceivedError()
        {
        }

        /// <summary>
        /// The base handler runs first. After it, ParseProfile reads the game object and
        /// ParseUserAndProducts reads the connected user from args.Result. If any step throws, the
        /// later steps are skipped and only the log records it. For example, a failing ParseProfile
        /// means no logged-in event and no rank request.
        /// </summary>
        protected override void OnUserConnected(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<PoolGameUser>> args, ConnectionSetup connectionSetup, bool newSession)
        {
            try
            {
                base.OnUserConnected(connectionStatus, args, connectionSetup, newSession);                
                ProfileParser.ParseProfile(game);
                // Once the owned products are in the inventory, the parsed owner is handed on to the
                // controller: the loading state waits for this event to load content and open the
                // first screen. The picture is loaded later from its URL.
                var owner = args.Result.User;
                // The lambda captures owner, and the last argument is true only when the owner's
                // network is Facebook.
                ProfileParser.ParseUserAndProducts(Game, owner, () => Pool.Controller.EventRouter.DispatchEvent(
                    new OwnerLoggedInCtrlEvent(owner.Avatar, null, owner.Nick, owner.GeoLocationAlpha3, owner.Network == NetworkType.Facebook)));
                // Sent straight after product parsing starts, not from inside its completion
                // callback, so the rank request doesn't wait for the inventory.
                Pool.Service.Platform.GameMsgProvider.GetPlayersRankPosition();
            }
            catch (Exception ex)
            {
                // Builds the header, message and trace into one string for the log entry, with the
                // exception object passed as well.
                string msg = ExceptionUtil.ToHeader(ex) + " " + ExceptionUtil.ToMessage(ex, false) + " " + ExceptionUtil.ToTrace(ex, false);
                Logger.WriteError(ex, "DrarorelPlatformContext", "OnUserConnected failed: " + msg);
            }
        }

        protected override void OnUserDisconnected(ConnectionSetup connectionSetup, PoolGameUser user)
        {
        }

    }
    /// <summary>
    /// Turns platform notices into the game's own server events on the controller's event router.
    /// The public handlers are called through DrarorelPlatformContext.HandleEvent on the main thread.
    /// </summary>
    public class DrarorelPlatformEventConsumer : EventConsumerBase<PoolGameUser>
    {
        protected override void OnFriendsChanged(FriendsChangedEventData eventData)
        {
            base.OnFriendsChanged(eventData);
        }

        /// <summary>
        /// Sends a currency event only when the delta is nonzero and the pushed total differs from
        /// the local owner model, so totals already matching locally raise nothing. For example,
        /// CoinsChange 50, User.Coins 1050 and model Coins 1000 dispatch a COIN event for +50. If
        /// the model already holds 1050, nothing is sent. The event carries the delta, not the
        /// total.
        /// </summary>
        protected override void OnUserChange(UserChangeEventData<PoolGameUser> eventData)
        {
            base.OnUserChange(eventData);
            PoolResourceController.Reason reason = ActionToReason(eventData.ActionID);
            if (eventData.CoinsChange != 0 && eventData.User.Coins != Pool.Model.Owner.Coins)
                Pool.Controller.EventRouter.DispatchEvent(new CurrencyChangedServerEvent(CurrencyType.COIN, eventData.CoinsChange, reason));
            if (eventData.CashChange != 0 && eventData.User.Cash != Pool.Model.Owner.Cash)
                Pool.Controller.EventRouter.DispatchEvent(new CurrencyChangedServerEvent(CurrencyType.CASH, eventData.CashChange, reason));
        }

        /// <summary>
        /// Wraps the raw payload unchanged; consumers of UserProductChangedServerEvent read the
        /// platform data themselves.
        /// </summary>
        public void OnUserProductChange(UserProductChangeEventData data)
        {
            Pool.Controller.EventRouter.DispatchEvent(new UserProductChangedServerEvent(data));   
        }

        /// <summary>
        /// The server pushes the products a user has just been given; the views waiting for the
        /// owner's products are told they arrived.
        /// </summary>
        public void OnNewUserProduct(UserProductsEventData<UserProduct> data)
        {
            // Unlike the other handlers, this fires on the observer rather than the event router,
            // and the received products are not passed along.
            Pool.Observer.FireEvent(new UserProductsReceivedEvent());
        }

        /// <summary>
        /// Stats, XP, stars, attractivity and free-coin notices below all forward their payload
        /// as-is inside a matching server event.
        /// </summary>
        public void OnUserStatsChange(UserStatsChangeEventData data)
        {            
            Pool.Controller.EventRouter.DispatchEvent(new UserStatsChangedServerEvent(data));
        }

        public void OnXpChange(XPChangeEventData data)
        {            
            Pool.Controller.EventRouter.DispatchEvent(new XpChangedServerEvent(data));
        }

        public void OnStarsChange(StarsChangeEventData data)
        {            
            Pool.Controller.EventRouter.DispatchEvent(new StarsChangeServerEvent(data));
        }

        public void OnAttractivityChange(AttractivityChangeEventData data)
        {            
            Pool.Controller.EventRouter.DispatchEvent(new AttractivityChangedServerEvent(data));
        }

        public void OnFreeCoinsStateUpdate(FreeCoinsState data)
        {            
            Pool.Controller.EventRouter.DispatchEvent(new FreeCoinStateServerEvent(data));
        }

        /// <summary>
        /// Unlike OnUserChange, this override and the next do not call the base handler before
        /// dispatching.
        /// </summary>
        protected override void OnGameModified(GameModifiedEventData data)
        {            
            Pool.Controller.EventRouter.DispatchEvent(new GameModifiedServerEvent(data));            
        }

        protected override void OnApplicationModified(ApplicationModifiedEventData data)
        {            
            Pool.Controller.EventRouter.DispatchEvent(new ApplicationModifiedServerEvent(data));
        }

        public void OnScreenOfferTriggered(OfferScreenEventData data)
        {            
            // The offer event is dispatched only after the picture at data.Picture has been
            // fetched. The sprite itself is not passed on, and if the loader never invokes the
            // callback, no offer event is raised.
            Assets.Scripts.Pool.Pool.Assets.GetSpriteFromUrl(data.Picture, sprite =>
                Pool.Controller.EventRouter.DispatchEvent(new NewOfferServerEvent(data)));
        }

        public void OnDailyChallengeUpdate(DailyChallengeProgress data)
        {            
            // The progress payload is wrapped in a controller event, not a server event.
            Pool.Controller.EventRouter.DispatchEvent(new DailyChallangeUpdateCtrlEvent(data));            
        }

        /// <summary>
        /// Maps the server's action id to the reason attached to currency events. Ids 30 and 32
        /// both give Buying, 108 and 109 both give Bundle, and any id not listed gives None. For
        /// example, 104 gives FreeCoin and 7 gives None.
        /// </summary>
        PoolResourceController.Reason ActionToReason(int actionId)
        {
            PoolResourceController.Reason actionReason;
            switch (actionId)
            {
                case 106: actionReason = PoolResourceController.Reason.Win; break;
                case 103: actionReason = PoolResourceController.Reason.LevelUp; break;
                case 101: actionReason = PoolResourceController.Reason.WheelOfFortune; break;
                case 104: actionReason = PoolResourceController.Reason.FreeCoin; break;
                case 30:
                case 32: actionReason = PoolResourceController.Reason.Buying; break;
                case 41: actionReason = PoolResourceController.Reason.Selling; break;
                case 5: actionReason = PoolResourceController.Reason.Bet; break;
                case 102: actionReason = PoolResourceController.Reason.CardsReward; break;
                case 108:
                case 109: actionReason = PoolResourceController.Reason.Bundle; break;
                case 42: actionReason = PoolResourceController.Reason.Recharge; break;
                case 105: actionReason = PoolResourceController.Reason.MinigameEntry; break;
                case 110: actionReason = PoolResourceController.Reason.DailyChallengeReward; break;
                default: actionReason = PoolResourceController.Reason.None; break;
            }
            return actionReason;
        }
    }
}
