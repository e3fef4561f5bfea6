/*
 * Controller event reporting a completed product purchase. It carries the user's owned product
 * record and the game product it was bought from.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class ProductBoughtServerEvent : AbstractControllerEvent
    {
        public UserProduct OwnedProduct;
        public GameProduct OriginalProduct;

        public ProductBoughtServerEvent(UserProduct ownedProduct, GameProduct originalProduct)
        {
            OwnedProduct = ownedProduct;
            OriginalProduct = originalProduct;
        }
    }
}
