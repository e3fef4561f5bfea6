/*
 * Answers stage unlock questions from the global model and definitions: whether a stage is locked
 * for the owner, and the unlock product, its buy price and the level that matches the stage's
 * unlock rank.
 */
using Assets.Scripts.Pool;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Games;

namespace Assets.Scripts.Utils
{
    public static class StageExt
    {
        public static bool IsLocked(this Stage stage)
        {
            // Owning the unlock product unlocks the stage whatever the owner's rank.
            return Pool.Pool.Model.Owner.Rank < stage.UnlockRank && Pool.Pool.Model.Inv.GetSystemProduct(stage.UnlockProductID) == null;
        }

        public static Money UnlockPrice(this Stage stage)
        {
            var products = Pool.Pool.Defs.UnlockProducts;

            var product = products.GetItemById(stage.UnlockProductID);

            if (product == null)
                return null;

            var price = product.GetPrice("buy");

            // Null when either the product or its "buy" price is missing.
            return price != null ? price.Value : null;
        }

        public static GameProduct UnlockProduct(this Stage stage)
        {
            return Pool.Pool.Defs.UnlockProducts.GetItemById(stage.UnlockProductID);
        }

        public static short UnlockLevel(this Stage stage)
        {
            // UnlockRank counts from 1 while Ranks is indexed from 0, so rank 1 reads the first
            // entry.
            return Pool.Pool.Defs.XpValues.Ranks[stage.UnlockRank - 1].Level;
        }
    }
}
