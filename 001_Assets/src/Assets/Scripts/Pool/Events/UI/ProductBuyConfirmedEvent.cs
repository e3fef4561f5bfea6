/*
 * Event confirming a product purchase. It carries the game product and the buy button position,
 * but no separate product name.
 */
using Drarorel.Multiplayer.Games;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class ProductBuyConfirmedEvent : AbstractEvent
    {
        public GameProduct Product;
        public Vector3 BuyButtonPosition;

        public ProductBuyConfirmedEvent(GameProduct product, Vector3 buyButtonPosition)
        {
            Product = product;
            BuyButtonPosition = buyButtonPosition;
        }
    }
}
