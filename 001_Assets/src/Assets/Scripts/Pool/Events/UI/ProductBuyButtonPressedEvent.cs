/*
 * Event raised when a product's buy button is pressed. It carries a product name kept separate
 * from the game product itself, plus the button position.
 */
using Drarorel.Multiplayer.Games;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class ProductBuyButtonPressedEvent : AbstractEvent
    {
        public string ProductName;
        public GameProduct Product;
        public Vector3 BuyButtonPosition;

        public ProductBuyButtonPressedEvent(string productName, GameProduct product, Vector3 buyButtonPosition)
        {
            ProductName = productName;
            Product = product;
            BuyButtonPosition = buyButtonPosition;
        }
    }
}
