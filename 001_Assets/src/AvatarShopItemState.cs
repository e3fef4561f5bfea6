/// <summary>
/// How an avatar appears in the avatar shop: selected, owned, or buyable and with what.
/// </summary>
public enum AvatarShopItemState
{
    Unavailable,
    Selected,
    Bought,
    BuyForReal,
    BuyForCoins,
    BuyForCash,
    Free
}
