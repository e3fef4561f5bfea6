/*
 * Extension methods that sort an avatar into a shop state. They check it against the global pool
 * model and definitions: whether it is selected, owned, sold as a store package, priced in coins
 * or cash, or free.
 */
using Assets.Scripts.Pool;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Providers.Store;

namespace Assets.Scripts.Utils
{
    public static class AvatarExt
    {
        public static StoreProduct GetStoreProduct(this Avatar avatar)
        {
            return Pool.Pool.Defs.AvatarPackages.GetItemByKey(avatar.Key);
        }

        public static AvatarShopItemState GetShopItemState(this Avatar avatar)
        {
            var state = AvatarShopItemState.Unavailable;

            // The checks run in priority order and the first match wins. For example, an owned
            // avatar that also has a coin price reports Bought, not BuyForCoins.
            if (avatar.ProfileEquals(Pool.Pool.Model.Owner.GameAvatar))
                state = AvatarShopItemState.Selected;

            else if (Pool.Pool.Model.Inv.HasAvatar(avatar.ID))
                state = AvatarShopItemState.Bought;

            else if (avatar.Category == AvatarCategory.Package && avatar.GetStoreProduct() != null)
                state = AvatarShopItemState.BuyForReal;

            else if (avatar.GetCoinsBuyPrice() > 0)
                state = AvatarShopItemState.BuyForCoins;

            else if (avatar.GetCashBuyPrice() > 0)
                state = AvatarShopItemState.BuyForCash;

            else
                state = AvatarShopItemState.Free;

            return state;
        }

        public static bool IsShopItemAvailable(this Avatar avatar)
        {
            return GetShopItemState(avatar) != AvatarShopItemState.Unavailable;
        }
    }
}
