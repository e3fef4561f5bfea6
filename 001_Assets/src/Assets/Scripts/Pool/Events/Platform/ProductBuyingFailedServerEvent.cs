/*
 * Controller event reporting a failed product purchase. It carries only the game product that was
 * being bought.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Games;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class ProductBuyingFailedServerEvent : AbstractControllerEvent
    {
        public GameProduct OriginalProduct;

        public ProductBuyingFailedServerEvent(GameProduct originalProduct)
        {
            OriginalProduct = originalProduct;
        }
    }
}
