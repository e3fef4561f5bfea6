/*
 * Applies a bought product to the owner's inventory and moves the club menu to the screen that
 * fits the product group, then fires a successful TransactionStateChangeEvent. The group string of
 * the original product picks the branch; the owned product supplies the id and data that get
 * stored.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using Avatar = Drarorel.Multiplayer.Products.Avatar;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    internal class ProductBoughtEventProcessor : SingleEventProcessor<ProductBoughtServerEvent>
    {
        private ClubFsm clubFsm;

        public ProductBoughtEventProcessor(ClubFsm clubFsm)
        {
            this.clubFsm = clubFsm;
            // True while the club FSM is anywhere but BuyingInProgress.
            postponeCondition = (AbstractControllerEvent e) => clubFsm.State != ClubMenuState.BuyingInProgress;
        }

        public override void ProcessEvent(ProductBoughtServerEvent e)
        {
            switch (e.OriginalProduct.Group)
            {
                case "avatar":
                    Avatar ownedAvatar = new Avatar(e.OwnedProduct);
                    Avatar avatarDef = Pool.Defs.Avatars.GetItemById(e.OwnedProduct.ProductID);
                    // An owned avatar without profile entries, null or empty, takes the
                    // AvatarProfile from its definition.
                    if (ownedAvatar.Profile == null || ownedAvatar.Profile.Count == 0)
                    {
                        ownedAvatar.AvatarProfile = avatarDef.AvatarProfile;
                    }
                    Pool.Model.Inv.AddAvatar(ownedAvatar);
                    Pool.Model.Owner.SetGameAvatar(avatarDef);
                    // Switches to the shop state for the avatar's category, via the overload
                    // taking an AvatarCategory.
                    clubFsm.ChangeState(avatarDef.Category);
                    break;
                case "cue":
                    // The state change with the Dummy impulse happens before the unseen-cue count
                    // is raised and the cue is added.
                    clubFsm.ChangeState(ClubMenuState.NewCueCase, ClubStateImpulse.Dummy);
                    Pool.Model.Owner.AddUnseenCue();
                    Cue cue = new Cue(e.OwnedProduct);
                    Pool.Model.Inv.AddCue(cue);
                    break;
                case "collectible":
                    Collectible collectible = Pool.Defs.Collectibles.GetItemById(e.OwnedProduct.ProductID);
                    Pool.Model.Inv.AddCollectible(collectible);
                    clubFsm.ChangeState(ClubMenuState.ItemDetail);
                    // Fired after the switch to ItemDetail, so the detail view is the active state
                    // when the collectible is shown.
                    Pool.Observer.FireEvent<CollectibleItemShownEvent>(new CollectibleItemShownEvent(collectible));
                    break;
                case "unlock":
                    Pool.Model.Inv.AddSystemProduct(e.OwnedProduct);
                    clubFsm.ChangeState(ClubMenuState.StageSelectionPvP, ClubStateImpulse.Dummy);
                    break;
                case "bundle":
                    // Bundles are stored with no club state change.
                    Pool.Model.Inv.AddSystemProduct(e.OwnedProduct);
                    break;
                default:
                    // Unknown groups are only logged; the success event below is still fired.
                    Debug.Log("Unknown User Product: " + e.OwnedProduct.ToString());
                    break;
            }

            Pool.Observer.FireEvent<TransactionStateChangeEvent>(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Successful));
        }
    }
}
