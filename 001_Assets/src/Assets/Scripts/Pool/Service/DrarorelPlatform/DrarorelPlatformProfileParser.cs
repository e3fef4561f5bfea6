/*
 * Loads the game catalogue and store into the shared Pool.Defs and Pool.Model tables. ParseProfile
 * copies profile settings, starts an asynchronous store request through ParsePayables and fills
 * the product definitions; the store reply lands in OnGetStoreProducts, which sorts products into
 * package lists and dispatches PayablesLoadedCtrlEvent. While the store reports it is still
 * initializing, the reply schedules a delayed retry; retryGetProductsCoroutine and
 * storeProviderInitFailCount carry that retry state between calls. ParseUserAndProducts fetches
 * the owner's products and rebuilds the inventory against the catalogue, and its collectible case
 * looks items up in Pool.Defs.Collectibles, which ParseProductDefs fills.
 */
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Utils;
using Drarorel;
using Drarorel.ClientSDK.Core;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Client;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.SDK;
using Drarorel.SDK.Providers;
using Drarorel.Serialization;
using Drarorel.Utilities;
using Assets.DrarorelPlugins;
using UnityEngine;
using Logger = Drarorel.Diagnostics.Logger;
using Avatar = Drarorel.Multiplayer.Products.Avatar;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform {
    public class DrarorelPlatformProfileParser {
        /// <summary>
        /// Caps the StoreIsInitializing failures: the first four each schedule a retry, and the
        /// fifth logs an error and schedules none.
        /// </summary>
        const int   GET_PRODUCTS_MAX_REPEATS = 5;
        
        /// <summary>
        /// Non-null only while a delayed retry is waiting; ParsePayables checks it to avoid sending
        /// a second store request at the same time.
        /// </summary>
        Coroutine   retryGetProductsCoroutine;
        /// <summary>
        /// Counts StoreIsInitializing replies and is compared with GET_PRODUCTS_MAX_REPEATS; no
        /// code here resets it.
        /// </summary>
        int         storeProviderInitFailCount;

        public void ParseProfile(ClientGame<GameProfile, GameProduct, GameTrophy> game) {
            Pool.Defs.Stages.Set(game.Profile.Stages);
            Pool.Defs.SkillShots.Set(game.Profile.SkillShots);
            Pool.Defs.Settings.BreakshotAmplifier = game.Profile.BreakshotAmplifier;

            // Only an action with ID 107 sets the login bonus; without one, LoginCoinsBonus keeps
            // its earlier value.
            GameAction action = game.Actions.Find(o => o.ID == 107);
            if (action != null) {
                Pool.Defs.Settings.LoginCoinsBonus = action.Coins;
            }

            // The store reply comes later through OnGetStoreProducts, so the package lists may
            // still be empty when ParseProfile returns.
            ParsePayables(game);
            this.ParseProductDefs(game.Products);
        }

        public void ParsePayables(ClientGame<GameProfile, GameProduct, GameTrophy> game) {
            // A waiting retry will call this method itself, so a call made meanwhile returns
            // without sending a request.
            if( this.retryGetProductsCoroutine != null ) {
                return;
            }

            ProviderContainer.GetStore(StoreProviderImplementationTypes.Build).GetProducts(this.OnGetStoreProducts);
        }

        void OnGetStoreProducts(RuntimeCompletion<Collection<StoreProduct>, StoreProviderErrorTypes> args) {
            if (args.HasRuntimeError) {
                bool logError = false;
                switch (args.RuntimeErrorType) {
                    case StoreProviderErrorTypes.StoreIsInitializing:
                        this.storeProviderInitFailCount++;
                        // The log happens only on the failure that reaches the cap, so it is
                        // written once and not on every later failure.
                        if(this.storeProviderInitFailCount == GET_PRODUCTS_MAX_REPEATS) {
                            logError = true;                        
                        }

                        // Kills any pending retry before a new one is scheduled, so at most one
                        // retry waits at a time.
                        if (this.retryGetProductsCoroutine != null) {
                            SingletonMono<CoroutineManager>.Instance.KillCoroutine(this.retryGetProductsCoroutine);
                        }

                        if (this.storeProviderInitFailCount < GET_PRODUCTS_MAX_REPEATS) {
                            // After a 5.0 delay the retry runs again with the current platform
                            // game rather than the game the first request was made with.
                            this.retryGetProductsCoroutine = DelayedActions.WaitFor(5.0f, () => {
                                // The field is cleared before ParsePayables runs, or the guard
                                // there would see a pending retry and return without sending.
                                this.retryGetProductsCoroutine = null;
                                this.ParsePayables(Pool.Service.Platform.Context.Game);
                            });
                        }
                        break;
                    // Missing connection and server rejection end silently: no log and no retry.
                    case StoreProviderErrorTypes.NoInternetConnection:
                        break;
                    case StoreProviderErrorTypes.ServerRejection:
                        break;
                    default:
                        logError = true;
                        break;
                }

                if(logError) {
                    Logger.WriteError("DrarorelPlatformProfileParser.OnGetStoreProducts", $"Failed due runtime error: {args.RuntimeError}");
                }
            } else if( args.HasServiceError ) {
                Logger.WriteError("DrarorelPlatformProfileParser.OnGetStoreProducts", $"Failed due service error: {args.ServiceError}");
            } else if( args.HasResult ) {
                // An empty reply returns before the lists are cleared, so packages from an earlier
                // successful load remain.
                if( CollectionUtil.IsNullOrEmpty(args.Result) ) {
                    Logger.WriteWarning("DrarorelPlatformProfileParser.OnGetStoreProducts", "Empty result list.");
                    return;
                }

                // The four lists are cleared before refilling, so a repeated load replaces
                // packages instead of adding duplicates.
                Pool.Defs.CashPackages.Clear();
                Pool.Defs.CoinsPackages.Clear();
                Pool.Defs.BundlePackages.Clear();
                Pool.Defs.AvatarPackages.Clear();

                foreach (StoreProduct product in args.Result) {
                    string group = product.PayableProduct.Group;

                    // Products in any other group go into none of the lists.
                    switch (group) {
                        case "cash":     Pool.Defs.CashPackages.Add(product);   break;
                        case "coins":    Pool.Defs.CoinsPackages.Add(product);  break;
                        case "bundle":   Pool.Defs.BundlePackages.Add(product); break;
                        case "avatar":   Pool.Defs.AvatarPackages.Add(product); break;
                    }
                }

                // Dispatched only after a non-empty reply, once all four lists are refilled.
                Pool.Controller.EventRouter.DispatchEvent(new PayablesLoadedCtrlEvent());
            } else {
                Logger.WriteError("DrarorelPlatformProfileParser.OnGetStoreProducts", "Failed because no result was delivered and no errors were reported.");
            }
        }

        public void ParseUserAndProducts(ClientGame<GameProfile, GameProduct, GameTrophy> game, PoolGameUser user = null, System.Action onParsed = null) {
            using(var gameProductService = ServiceProvider.Get<IGameProductService>()) {
                // The callback may run after the using block has disposed the service and returns,
                // so anything it relies on must outlive that scope. onParsed runs once it is done.
                gameProductService.GetProducts<UserProduct>(CustomTable.Empty, (args) => { try {
                    // On error or a null result the inventory is not cleared, and the finally
                    // block still runs onParsed.
                    if (args.HasError) {
                        Logger.WriteError("DrarorelPlatformProfileParser.OnGetUserProducts", $"Failed due error: {args.Error}");
                        return;
                    }

                    if (args.Result == null) {
                        Logger.WriteError("DrarorelPlatformProfileParser.OnGetUserProducts", "Failed because no result was delivered.");
                        return;
                    }

                    // The owned products replace what the inventory held (a connect again, or another user after a logout).
                    Pool.Model.Inv.Clear();

                    // A non-null but empty reply leaves the inventory empty, because the clear
                    // above has already run.
                    if (CollectionUtil.IsNullOrEmpty(args.Result)) {
                        Logger.WriteWarning("DrarorelPlatformProfileParser.OnGetUserProducts", "Empty result.");
                        return;
                    }

                    ReadOnlyCollection<GameProduct> gameProducts = game.Products;

                    foreach( UserProduct userProduct in args.Result ) {
                        // A product ID missing from the game catalogue leaves product null, and
                        // that owned product is skipped.
                        GameProduct product = gameProducts.Find( (g) => { return g.ID == userProduct.ProductID; } );
                        if( product == null ) {
                            continue;
                        }
                        // Groups other than these four, such as "cuepackage" or "bundle", add
                        // nothing to the inventory.
                        switch( product.Group ) {
                            // The owned products go to the owner's inventory (the definitions come
                            // from ParseProductDefs), as ProductBoughtEventProcessor adds a bought one.
                            case "avatar": Pool.Model.Inv.AddAvatar(new Avatar(userProduct));
                                break;
                            case "cue": Pool.Model.Inv.AddCue(new Cue(userProduct));
                                break;
                            // The collectible comes from the definitions table and not from
                            // userProduct, so it can only be found once ParseProductDefs has added
                            // it.
                            case "collectible": Pool.Model.Inv.AddCollectible(Pool.Defs.Collectibles.GetItemById(userProduct.ProductID));
                                break;
                            case "unlock":
                                Pool.Model.Inv.AddSystemProduct(userProduct);
                                break;
                        }
                    }
                } finally { if (onParsed != null) onParsed(); } });
            }
        }

        /// <summary>
        /// Builds each typed definition by serializing the catalogue product to JSON and reading it
        /// back as Avatar, Cue, CuePackage or Collectible, which copies the fields the two types
        /// share; nothing is cleared first, so entries are added to whatever the lists already
        /// hold.
        /// </summary>
        void ParseProductDefs(ReadOnlyCollection<GameProduct> products) {
            for (int i = 0; i < products.Count; ++i) {
                GameProduct product = products[i];
                switch (product.Group) {
                    case "avatar": Pool.Defs.Avatars.Add(Serializer.FromJson<Avatar>(Serializer.ToJson(product)));
                        break;
                    case "cue": Pool.Defs.Cues.Add(Serializer.FromJson<Cue>(Serializer.ToJson(product)));
                        break;
                    case "cuepackage": Pool.Defs.CuePackages.Add(Serializer.FromJson<CuePackage>(Serializer.ToJson(product)));
                        break;
                    case "collectible": Pool.Defs.Collectibles.Add(Serializer.FromJson<Collectible>(Serializer.ToJson(product)));
                        break;
                    case "unlock":
                        Pool.Defs.UnlockProducts.Add(product);
                        break;
                    // Bundles are ignored here; OnGetStoreProducts supplies the bundle entries
                    // from the store instead.
                    case "bundle":
                        break;
                    default:
                        Debug.LogWarning(">---=> Unparsed gameProduct: " + product.Group);
                        break;
                }
            }
        }
    }
}
