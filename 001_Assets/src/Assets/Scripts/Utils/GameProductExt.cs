/*
 * Reads a game product's coin and cash prices under the "buy" key, so callers need not repeat the
 * key string.
 */
using Drarorel.Multiplayer.Games;

namespace Assets.Scripts.Utils
{
    public static class GameProductExt
    {
        public static float GetCoinsBuyPrice(this GameProduct gameProduct)
        {
            return gameProduct.GetCoinsPrice("buy");
        }

        public static float GetCashBuyPrice(this GameProduct gameProduct)
        {
            return gameProduct.GetCashPrice("buy");
        }
    }
}
