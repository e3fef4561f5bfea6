/*
 * Shows a server-pushed offer screen. The offer waits until the club menu is in its None state and
 * the package definitions it needs are loaded. It is then validated, its display is confirmed to
 * the platform, the club menu switches to Offer, and a NewOfferEvent carries the data to
 * observers. Only purchase offers are checked; any other button action passes both the
 * prerequisite and the validity checks.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Utils.Time;
using Drarorel.Multiplayer.OfferScreens;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.Multiplayer.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Club
{
    class NewOfferEventProcessor : SingleEventProcessor<NewOfferServerEvent>
    {
        private ClubFsm clubFsm;

        public NewOfferEventProcessor(ClubFsm clubFsm)
        {
            this.clubFsm = clubFsm;
            postponeCondition = @event =>
            {
                // An event that is not a NewOfferServerEvent is always held back.
                var newOfferEvent = @event as NewOfferServerEvent;
                if (newOfferEvent == null)
                    return true;
                // Example: with the state None and all three package lists filled, this gives
                // false and the offer runs; any other state or any empty list keeps it waiting.
                return clubFsm.State != ClubMenuState.None || !CheckOfferPrerequisities(newOfferEvent.Data);
            };
        }

        public override void ProcessEvent(NewOfferServerEvent e)
        {
            if (!CheckOfferValidity(e.Data))
                return;

            // Confirmation is sent only for offers that passed validation, and before the menu
            // state changes.
            Pool.Service.Platform.GameMsgProvider.ConfirmOfferDisplay(e.Data.OfferScreenID);
            clubFsm.ChangeState(ClubMenuState.Offer);
            Pool.Observer.FireEvent(new NewOfferEvent(e.Data));
        }

        private bool CheckOfferValidity(OfferScreenEventData data)
        {
            // A purchase offer is rejected when it names no product, the product is not defined,
            // the offer's end time is at or before the current server time, it is a bundle missing
            // from the owner's buyable bundles, or it is unique and the inventory already holds
            // the matching system product.
            if (data.ButtonAction == OfferScreenButtonActionTypes.Purchase)
            {
                var productId = data.ButtonActionData.GetString("product", null);
                if (productId == null)
                    return false;

                var product = Pool.Defs.GetStoreProduct(productId);
                if (product == null)
                    return false;

                if (data.EndTime <= TimeUtil.CurrentServerTime)
                {
                    return false;
                }

                StoreProduct bundlePackage = Pool.Defs.BundlePackages.GetItemById(productId);
                if (bundlePackage != null)
                {
                    var bundles = Pool.Defs.BundlePackages.GetBuyableBundles(Pool.Model.Owner, Pool.Model.Inv);
                    if (bundles.Find(b => b.ProductId == bundlePackage.ProductId) == null)
                        return false;
                }

                bool isUnique = product.PayableProduct.Profile.GetBoolean("unique", false);
                // The purchase amount, cast to short, is the key for the system product lookup;
                // finding a product only matters when the offer is unique.
                var cashPackage = Pool.Model.Inv.GetSystemProduct((short)product.PayableProduct.Purchase.Amount);
                if (cashPackage != null)
                {
                    if (isUnique)
                        return false;
                }
            }
            return true;
        }

        private bool CheckOfferPrerequisities(OfferScreenEventData data)
        {
            OfferScreenButtonActionTypes buttonAction = data.ButtonAction;
            switch (buttonAction)
            {
                case OfferScreenButtonActionTypes.Purchase:
                    // Bundle, coins and cash package definitions must all be non-empty; otherwise
                    // a purchase offer stays postponed.
                    return !Pool.Defs.BundlePackages.IsEmpty()
                        && !Pool.Defs.CoinsPackages.IsEmpty()
                        && !Pool.Defs.CashPackages.IsEmpty();
                default:
                    return true;
            }
        }
    }
}
