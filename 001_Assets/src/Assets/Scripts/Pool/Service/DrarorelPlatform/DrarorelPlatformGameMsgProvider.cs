/*
 * Wraps the client's requests to the backend's product, gamble, leaderboard, lobby and offer
 * services. Most public methods take a service from ServiceProvider in a using block and send an
 * asynchronous request; the completion callback either dispatches a server event through
 * Pool.Controller.EventRouter or changes Pool.Model and fires an event through Pool.Observer.
 * Recharge, purchase, minigame and lobby requests also dispatch a failure event on error, while
 * the other requests only log the error. Lobby joining is a chain: JoinLobby sends the join,
 * HandleLobbyJoinResult reports the joined lobby, and OnLobbyFinished connects to the room on a
 * found server, with HandleJoinRoomComplete reporting connect errors.
 */
using System;
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Events.Minigame;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Data;
using Drarorel.Data.Lobby;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Context.Game;
using Drarorel.Multiplayer.Gambling;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Leaderboards;
using Drarorel.Multiplayer.Lobbies;
using Drarorel.Multiplayer.Lobbies.Events;
using Drarorel.Multiplayer.Lobbies.Services;
using Drarorel.Multiplayer.OfferScreens;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Products.Results;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.SDK;
using Drarorel.SDK.Providers;
using Drarorel.Net;
using Drarorel.Runtime.Services;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform {
    public class DrarorelPlatformGameMsgProvider {
        private DrarorelPlatformProfileParser profileParser;
        /// <summary>
        /// Shared platform context; BuyProduct reads its Game.Products list to pair a purchase
        /// reply with the catalogue entry that was requested.
        /// </summary>
        private DrarorelPlatformContext gpc;
        private long sourceCueID = 0;
        private long activeCueID = 0;
        private byte joinLobbyCounter = 0;

        /// <summary>
        /// The parser is read from the context at construction, so gpc must be non-null and already
        /// hold its ProfileParser.
        /// </summary>
        public DrarorelPlatformGameMsgProvider(DrarorelPlatformContext gpc) {
            this.gpc = gpc;
            profileParser = gpc.ProfileParser;
        }

        /// <summary>
        /// Sends a "recharge" action with no extra parameters; the lambda captures productId
        /// because the NullObject completion carries no product, and HandleCueRecharged needs the
        /// id for both outcomes.
        /// </summary>
        public void RechargeCue(long productId) {
            using (IGameProductService service = ServiceProvider.Get<IGameProductService>()) {
                service.Recharge(productId, "recharge", CustomTable.Empty, (args) => {
                    HandleCueRecharged(args, productId);
                });
            }
        }

        /// <summary>
        /// Both events carry the same product id the request was made for, so listeners can tell
        /// which cue the reply belongs to; only the failure path writes a log entry.
        /// </summary>
        private void HandleCueRecharged(CompletionArgs<NullObject> args, long productId) {
            if (!args.HasError) {
                Pool.Controller.EventRouter.DispatchEvent(new CueRechargedServerEvent(productId));
            } else {
                Logger.WriteError(
                    "DrarorelPlatformGameMsgProvider.HandleCueRecharged", 
                    string.Format("Error during recharging cue: {0}", args.Error.ToString()));
				Pool.Controller.EventRouter.DispatchEvent(new CueRechargingFailedServerEvent (productId));
            }
        }

        /// <summary>
        /// Goes through the custom store provider by product id; origin is not used by the store
        /// call and is handed unchanged to the bought or failed event.
        /// </summary>
        public void BuyCurrencyPackage(StoreProduct p, TransactionOrigin origin = TransactionOrigin.None) {
            Logger.WriteDebug("DrarorelPlatformGameMsgProvider.BuyCurrencyPackage", "Product " + p.ProductId);
            ProviderContainer.GetStore(StoreProviderImplementationTypes.Custom).PurchaseProduct(p.ProductId, (args) => {
                OnBuyCurrencyPackage(p, origin, args);
            });
        }

        /// <summary>
        /// Checks the reply in a fixed order: runtime error, then service error, then a result. A
        /// reply with neither an error nor a result still ends in a failure event.
        /// </summary>
        private void OnBuyCurrencyPackage(StoreProduct p, TransactionOrigin origin, 
                                          RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes> args) {
            if (args.HasRuntimeError) {
                // A user cancellation still dispatches the failure event but writes no error log.
                bool reportError = true;
                switch(args.RuntimeErrorType) {
                case StoreProviderErrorTypes.UserCancelled:
                    reportError = false;
                    break;
                case StoreProviderErrorTypes.Internal_PaymentValidationFailed:
                    // On failed payment validation the payables are parsed again from the platform
                    // game data before the failure is reported; this goes through
                    // Pool.Service.Platform.Context rather than gpc.
                    Pool.Service.Platform.Context.ProfileParser.ParsePayables(Pool.Service.Platform.Context.Game);
                    break;
                }
                if(reportError) {
                    Logger.WriteError("DrarorelPlatformGameMsgProvider.OnBuyCurrencyPackage", "Failed due to " + args.RuntimeError.ToLogMessage());
                }
                HandlePurchaseUnSuccessful(args.RuntimeError.Message, origin);
            } else if(args.HasServiceError) {
                Logger.WriteError("DrarorelPlatformGameMsgProvider.OnBuyCurrencyPackage", "Failed due to " + args.ServiceError.ToLogMessage());
                // Service errors are always logged before the failure event.
                HandlePurchaseUnSuccessful(args.ServiceError.Message, origin);
            } else if(args.HasResult) {
                HandlePurchaseSuccessful(p, origin);
            } else {
                Logger.WriteError("DrarorelPlatformGameMsgProvider.OnBuyCurrencyPackage", "Failed because no result was delivered and no errors were reported.");
                HandlePurchaseUnSuccessful(args.RuntimeError.Message, origin);
            }
        }

        private void HandlePurchaseUnSuccessful(string arg, TransactionOrigin origin) {
		    Pool.Controller.EventRouter.DispatchEvent(new CurrencyPackageBuyingFailedServerEvent (origin));
        }

        private void HandlePurchaseSuccessful(StoreProduct p, TransactionOrigin origin) {
		    Pool.Controller.EventRouter.DispatchEvent(new CurrencyPackageBoughtServerEvent (p, origin));
        }

        /// <summary>
        /// The minigame id is sent as given; on success the raw result table is forwarded unchanged
        /// in MinigameResultServerEvent.
        /// </summary>
        public void PlayMinigame(short minigameID) {
            using (IGambleService service = ServiceProvider.Get<IGambleService>()) {
                service.PlayMinigame(minigameID, HandleMinigamePlayed);
            }
        }

        private void HandleMinigamePlayed(CompletionArgs<CustomTable> args) {
            if (!args.HasError) {
                Pool.Controller.EventRouter.DispatchEvent(new MinigameResultServerEvent(args.Result));
            } else {
                Logger.WriteError(
                    "DrarorelPlatformGameMsgProvider.HandleMinigamePlayed", 
                    string.Format("Error during playing minigame: {0}", args.Error.ToString()));
                Pool.Controller.EventRouter.DispatchEvent(new MinigameFailedServerEvent());
            }
        }

        public void BuyProduct(short productId) {
            using (IGameProductService service = ServiceProvider.Get<IGameProductService>()) {
                // The catalogue entry is looked up before the request, so both the success and the
                // failure event can name the product that was asked for.
                var requestedProduct = gpc.Game.Products.Find((g) => g.ID == productId);
                service.Buy<UserProduct>(productId, "buy", CustomTable.Empty, (args) => {
                    HandleBuyCompleted(args, requestedProduct);
                });
            }
        }

        private void HandleBuyCompleted(CompletionArgs<ProductBuy<UserProduct>> args, GameProduct requestedProduct) {
            if (!args.HasError) {
                // Pairs the user product returned by the server with the catalogue entry found
                // before the request.
                Pool.Controller.EventRouter.DispatchEvent(new ProductBoughtServerEvent(args.Result.Product, requestedProduct));
            } else {
                Logger.WriteError(
                    "DrarorelPlatformGameMsgProvider.HandleBuyCompleted", 
                    string.Format("Error during buy product: {0}", args.Error.ToString()));
                Pool.Controller.EventRouter.DispatchEvent(new ProductBuyingFailedServerEvent(requestedProduct));
            }
        }

        public void JoinLobby(Stage s, string token = null, bool forceBot = false) {
            Logger.WriteDebug("DrarorelPlatformGameMsgProvider.JoinLobby", "Join Lobby called");
            // Resets the counter at the start of every join attempt.
            joinLobbyCounter = 0;
            // stageID and the client version are always sent. forceBot is added only when true and
            // inviteToken only when a token is given, so otherwise those keys are absent; for
            // stage ID 3 with no token and no bot, the table holds only stageID 3 and appVersion.
            CustomTable p = new CustomTable() {
                { "stageID", s.ID },
                { "appVersion", Drarorel.ClientSDK.Core.Singleton<ClientVersionInfo>.Instance.Version },
            };
            if (forceBot) {
                p["forceBot"] = forceBot;
            }
            if(token != null) {
                p["inviteToken"] = token;
            }

            var context = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
            // The first callback passes its result to OnLobbyFinished. The second handles the join
            // reply: a null result or an error dispatches LobbyJoinFailedServerEvent, and only the
            // error case is logged.
            LobbyError err = context.LobbyJoin<LobbyState, LobbyEventData>(s.Settings.Lobby, LobbyFlags.Dedicated, p, ar => OnLobbyFinished(ar.Result), (result) => {
                if (result.Result != null) {
                    if (!result.HasError) {
                        HandleLobbyJoinResult(result.Result);
                    } else {
                        Logger.WriteError(
                            "DrarorelPlatformGameMsgProvider.JoinLobby", 
                            string.Format("Error during joining lobby: {0}", result.Error.ToString()));
                        Pool.Controller.EventRouter.DispatchEvent(new LobbyJoinFailedServerEvent());
                    }
                } else {
                    Pool.Controller.EventRouter.DispatchEvent(new LobbyJoinFailedServerEvent());
                }
            });
			// Ok returns and leaves the outcome to the callbacks. TooManyActiveLobbies fails
			// without a log entry, and any other code is logged; both non-Ok paths fall through to
			// the failure event below.
			switch (err) {
			case LobbyError.Ok:
				return;
			case LobbyError.TooManyActiveLobbies:
				break;
			default:
				Logger.WriteError ("DrarorelPlatformGameMsgProvider.JoinLobby", String.Format ("Error during joining lobby: {0}", err));
				break;
			}
			Pool.Controller.EventRouter.DispatchEvent(new LobbyJoinFailedServerEvent());
		}

        /// <summary>
        /// RetryOnTimeout is turned on after the joined event is dispatched; LeaveLobby sets it to
        /// false on the request that LobbyLeave returns.
        /// </summary>
        private void HandleLobbyJoinResult(LobbyJoinResultWrap<LobbyState,LobbyEventData> result) {
            Logger.WriteDebug("DrarorelPlatformGameMsgProvider.HandleLobbyJoinResult", "Join Lobby result came");
            Pool.Controller.EventRouter.DispatchEvent(new LobbyJoinedServerEvent(result));
            result.RetryOnTimeout = true;
        }

        /// <summary>
        /// Only FoundServer leads on to a room connect. A null result, null event data or any other
        /// status is logged, and the status and token are included for the last case; all of these
        /// reach the LobbyJoinFailedServerEvent at the end.
        /// </summary>
        private void OnLobbyFinished(LobbyJoinResultWrap<LobbyState, LobbyEventData> result) {
            Logger.WriteDebug("DrarorelPlatformGameMsgProvider.OnLobbyFinished", "Lobby finished");
            if(result == null) {
                Logger.WriteError("DrarorelPlatformGameMsgProvider.OnLobbyFinished", "Lobby finished with null result.");
            }else if (result.LobbyEventData == null) {
                Logger.WriteError("DrarorelPlatformGameMsgProvider.OnLobbyFinished", "Lobby finished with null LobbyEventData.");
            } else if (result.LobbyEventData.Status == LobbyStatus.FoundServer) {
                Logger.WriteDebug("DrarorelPlatformGameMsgProvider.OnLobbyFinished", "Joining room");
                var userModel = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
                // The room connect is started with the lobby's event data and a normal user role;
                // its errors come back through HandleJoinRoomComplete.
                userModel.RoomConnect<PlatformRoomClient, PoolGameUser, LobbyEventData>(result.LobbyEventData, null, RoomUserRole.Normal, HandleJoinRoomComplete);
                // RoomJoinedServerEvent is dispatched right after the connect is started, and the
                // return skips the failure event; a later connect error arrives separately as a
                // failed lobby join.
                Pool.Controller.EventRouter.DispatchEvent(new RoomJoinedServerEvent());
                return;
            } else {
                Logger.WriteError(
                    "DrarorelPlatformGameMsgProvider.OnLobbyFinished", 
                    string.Format("Lobby finished unsuccesfully with status: {0} token: {1}", result.LobbyEventData.Status, result.LobbyEventData.TokenID));              
            }
            Pool.Controller.EventRouter.DispatchEvent(new LobbyJoinFailedServerEvent());
        }

        /// <summary>
        /// Acts only on failure: a successful connect dispatches nothing here, because
        /// RoomJoinedServerEvent has already been sent.
        /// </summary>
        private void HandleJoinRoomComplete(CompletionArgs<PlatformRoomClient> args) {
            if (args.HasError) {
                Logger.WriteError(
                    "DrarorelPlatformGameMsgProvider.HandleJoinRoomComplete", 
                    "Error during room connect" + args.Error.Message);
                Pool.Controller.EventRouter.DispatchEvent(new LobbyJoinFailedServerEvent());
            }
            
        }

        /// <summary>
        /// Leaving is best effort. A missing user model sends nothing, and any exception is caught
        /// and logged, so callers never see it.
        /// </summary>
        public void LeaveLobby() {
            Logger.WriteDebug("DrarorelPlatformGameMsgProvider.LeaveLobby", "Leave lobby");
            var userModel = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
            try {
                if (userModel != null)
                {
                    var leaveRequest = userModel.LobbyLeave<LobbyState, LobbyEventData>();
                    // A null leave request is skipped; otherwise retry is turned off so a
                    // timed-out leave is not sent again.
                    if (leaveRequest != null)
                        leaveRequest.RetryOnTimeout = false;
                }
            } catch(Exception e) {
                Logger.WriteError(e, "DrarorelPlatformGameMsgProvider.LeaveLobby");
            }
        }

        /// <summary>
        /// The request without a position gets the new free-coins state as its result, whereas the
        /// positional overload reads it from Result.State; errors are only logged in both.
        /// </summary>
        public void CollectFreeCoins() {
            using (IGambleService service = ServiceProvider.Get<IGambleService>()) {
                service.CollectFreeCoin((data) => HandleCollectFreeCoinResult(data));
            }
        }

        /// <summary>
        /// Collects the coin lying at the given position; the reply carries the new free-coins
        /// state.
        /// </summary>
        public void CollectFreeCoins(string positionId) {
            using (IGambleService service = ServiceProvider.Get<IGambleService>()) {
                service.CollectFreeCoin(positionId, (data) => {
                    if (!data.HasError) {
                        Pool.Controller.EventRouter.DispatchEvent(new FreeCoinStateServerEvent(data.Result.State));
                    } else {
                        Logger.WriteError(
                            "DrarorelPlatformGameMsgProvider.CollectFreeCoins",
                            string.Format("Error during collect free coin: {0}", data.Error.FormatToError().ToString()));
                    }
                });
            }
        }

        /// <summary>
        /// No completion is passed, so this method dispatches nothing itself.
        /// </summary>
        public void UpdateFreeCoins() {
            using (IGambleService service = ServiceProvider.Get<IGambleService>()) {
                service.RequestFreeCoinsUpdate();
            }
        }

        private void HandleCollectFreeCoinResult(CompletionArgs<FreeCoinsState> data) {
            if (!data.HasError) {
                Pool.Controller.EventRouter.DispatchEvent(new FreeCoinStateServerEvent(data.Result));
            } else {
                Logger.WriteError(
                    "DrarorelPlatformGameMsgProvider.HandleCollectFreeCoinResult", 
                    string.Format("Error during collect free coin: {0}", data.Error.FormatToError().ToString()));     
            }
        }

        /// <summary>
        /// No completion is passed here either; the request is sent and nothing is handled in this
        /// class.
        /// </summary>
        public void UpdateDailyChallenge() {
            using (IGambleService service = ServiceProvider.Get<IGambleService>()) {
                service.RequestDailyChallengeUpdate();
            }
        }

        public void GetPlayersRankPosition() {
            using (ILeaderboardService service = ServiceProvider.Get<ILeaderboardService>()) {
                service.GetPlayersRankPosition((args) => HandleGetPlayersRankPositionResult(args));
            }
        }

        /// <summary>
        /// On success the rank value is written straight into the owner model, with no event; on
        /// error the previous value stays.
        /// </summary>
        private void HandleGetPlayersRankPositionResult(CompletionArgs<Item32> args) {
            if (!args.HasError) {
               Pool.Model.Owner.GlobalPosition = args.Result.Value;                
            } else {
                Logger.WriteError(
                    "DrarorelPlatformGameMsgProvider.HandleGetPlayersRankPositionResult", 
                    string.Format("Error during get players rank: {0}", args.Error.FormatToError().ToString()));        
            }
        }

        /// <summary>
        /// Sells a cue the user owns (by its user product id); the cue leaves the inventory views
        /// once the server confirms.
        /// </summary>
        public void SellCue(long cueUserProductID) {
            using (IGameProductService service = ServiceProvider.Get<IGameProductService>()) {
                service.Sell(cueUserProductID, "sell", CustomTable.Empty, (args) => {
                    if (!args.HasError) {
                        // The cue is found by the same user product id that was sold and removed
                        // from the inventory list before CueRemovedEvent fires; on error the
                        // inventory is left unchanged.
                        Pool.Model.Inv.GetCues().Remove(Pool.Model.Inv.GetCue(cueUserProductID));
                        Pool.Observer.FireEvent(new CueRemovedEvent(cueUserProductID));
                    } else {
                        Logger.WriteError(
                            "DrarorelPlatformGameMsgProvider.SellCue",
                            string.Format("Error during selling cue: {0}", args.Error.ToString()));
                    }
                });
            }
        }

        /// <summary>
        /// Combines the source cue into the destination cue; the source leaves the inventory and the result is the
        /// improved destination cue.
        /// </summary>
        public void CombineCues(long sourceCueID, long destinationCueID) {
            using (IGameProductService service = ServiceProvider.Get<IGameProductService>()) {
                service.CombineCues(sourceCueID, destinationCueID, (args) => {
                    if (!args.HasError) {
                        // The source cue is used up; the destination comes back improved.
                        Cue cue = new Cue(args.Result);
                        // The source is removed and the destination updated before
                        // CombineCuesCompletedEvent fires, so the inventory has already changed
                        // when the event is raised.
                        Pool.Model.Inv.GetCues().Remove(Pool.Model.Inv.GetCue(sourceCueID));
                        Pool.Model.Inv.UpdateCue(cue);
                        Pool.Observer.FireEvent(new CombineCuesCompletedEvent(cue, sourceCueID));
                    } else {
                        Logger.WriteError(
                            "DrarorelPlatformGameMsgProvider.CombineCues",
                            string.Format("Error during combining cues: {0}", args.Error.ToString()));
                    }
                });
            }
        }

        /// <summary>
        /// Buys a cue package at its "buy" price; the server answers with the cue drawn from it, which joins the
        /// inventory (CueAddedEvent, which the package's shop item waits for).
        /// </summary>
        public void BuyCuePackage(short packageID) {
            using (IGameProductService service = ServiceProvider.Get<IGameProductService>()) {
                service.Buy<UserProduct>(packageID, "buy", CustomTable.Empty, (args) => {
                    if (!args.HasError) {
                        // The owner's unseen-cue count is raised before the cue built from the
                        // returned product is added to the inventory; failures are only logged.
                        Pool.Model.Owner.AddUnseenCue();
                        Pool.Model.Inv.AddCue(new Cue(args.Result.Product));
                    } else {
                        Logger.WriteError(
                            "DrarorelPlatformGameMsgProvider.BuyCuePackage",
                            string.Format("Error during buying cue package: {0}", args.Error.ToString()));
                    }
                });
            }
        }

        public void GetProducts() {
            using (IGameProductService service = ServiceProvider.Get<IGameProductService>()) {
                // The products in the reply are not read here; on success this method only fires
                // UserProductsReceivedEvent.
                service.GetProducts<UserProduct>(CustomTable.Empty, (args) => {
                    if (!args.HasError) {
                        Pool.Observer.FireEvent(new UserProductsReceivedEvent());
                    } else {
                        Logger.WriteError(
                            "DrarorelPlatformGameMsgProvider.GetProducts",
                            string.Format("Error during getting products: {0}", args.Error.ToString()));
                    }
                });
            }
        }

        /// <summary>
        /// Claims the wheel-of-fortune prize; the server answers with the money won.
        /// </summary>
        public void SendWofRewardClaimed() {
            using (IGambleService service = ServiceProvider.Get<IGambleService>()) {
                service.ClaimReward((args) => {
                    if (!args.HasError) {
                        // The result is passed unchanged into the event; on error only a log entry
                        // is written.
                        Pool.Observer.FireEvent(new WheelOfFortuneRewardClaimedEvent(args.Result));
                    } else {
                        Logger.WriteError(
                            "DrarorelPlatformGameMsgProvider.SendWofRewardClaimed",
                            string.Format("Error during claiming reward: {0}", args.Error.ToString()));
                    }
                });
            }
        }

        public void ConfirmOfferDisplay(short offerID) {
            using (IOfferScreenService service = ServiceProvider.Get<Drarorel.Multiplayer.Client.OfferScreenService>()) {
                // Confirms the offer with a null completion, so no reply is handled.
                service.ConfirmDisplay(
                        offerID, 
                        null);    
            }
        }
    }

}
