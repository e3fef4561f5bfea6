/*
 * Sends the club menu back to the shop state for the group of a product whose purchase failed,
 * then fires a failed TransactionStateChangeEvent; nothing is added to the inventory.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Platform;
using UnityEngine;
using Drarorel.Multiplayer.Products;
using Avatar = Drarorel.Multiplayer.Products.Avatar;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    internal class ProductBuyingFailedEventProcessor : SingleEventProcessor<ProductBuyingFailedServerEvent>
    {
        private ClubFsm clubFsm;

        public ProductBuyingFailedEventProcessor(ClubFsm clubFsm)
        {
            this.clubFsm = clubFsm;
            // Same condition as the success processor: true outside BuyingInProgress.
            postponeCondition = (AbstractControllerEvent e) => clubFsm.State != ClubMenuState.BuyingInProgress;
        }

        public override void ProcessEvent(ProductBuyingFailedServerEvent e)
        {
            switch (e.OriginalProduct.Group)
            {
                case "avatar":
                    // Starts as the enum value 1 and is replaced by the definition's category when
                    // the lookup by the original product's ID finds one.
                    AvatarCategory category = (AvatarCategory)1;
                    Avatar avatar = Pool.Defs.Avatars.GetItemById(e.OriginalProduct.ID);
                    if (avatar != null)
                    {
                        category = avatar.Category;
                    }
                    clubFsm.ChangeState(category);
                    break;
                case "cue":
                    clubFsm.ChangeState(ClubMenuState.StandardCuesShop);
                    break;
                case "collectible":
                    clubFsm.ChangeState(ClubMenuState.CollectionsOwned);
                    break;
                case "unlock":
                    clubFsm.ChangeState(ClubMenuState.StageSelectionPvP);
                    break;
                default:
                    Debug.Log("Unknown Product: " + e.OriginalProduct.ToString());
                    // Unknown groups are logged and the menu is reset to None; the failed event
                    // below still fires.
                    clubFsm.ChangeState(ClubMenuState.None);
                    break;
            }

            Pool.Observer.FireEvent<TransactionStateChangeEvent>(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Failed));
        }
    }
}
