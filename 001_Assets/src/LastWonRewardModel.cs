/*
 * Builds reward display data from a match end. A match without a collectible win is treated as
 * PvP, and the constructor stops there. Otherwise the won reward and each slot reward are mapped
 * to WinItem subclasses by currency, the maximum coin prize is wrapped, and the current stage's
 * reward collection is looked up. WinItem, WinCurrency and their subclasses are plain holders told
 * apart by their type.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Gambling;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Products;
using System.Collections.Generic;

public class LastWonRewardModel
{
	public long MaxCoins;

    public WinItem Prize;
    public List<WinItem> AvailableItems;
	public WinCoins MaxCoinsPrize;
    public WinCash MaxCashPrize;
    public WinCollectibleItem MaxWinCollectiblePrize;

    public CollectiblesCollection CurrentCollectoion;

    public LastWonRewardModel(MatchEnd matchEnd)
    {
        CollectibleWin win = matchEnd.WinCollectible;
        // A null WinCollectible is the only PvP signal; AvailableItems and Prize then stay null.
        isPvP = win == null;

        if (isPvP) return;

        AvailableItems = new List<WinItem>();
        
        Prize = GetWinItem(win.Win);
        foreach (Money m in win.Slots)
            AvailableItems.Add(GetWinItem(m));

		MaxCoinsPrize = new WinCoins { Amount = win.MaxCoinsWin };

        CurrentCollectoion = Pool.Defs.CollectibleCollections.GetItemById(Pool.Model.Match.GetStage().RewardCollectionID);
    }

    public bool isPvP { get; set; }

    public WinItem GetWinItem(Drarorel.Multiplayer.Money reward)
    {
        if (reward.Currency == CurrencyType.CREDITS)
            return new WinCash { Amount = reward.Amount };
        if (reward.Currency == CurrencyType.COINS)
            return new WinCoins { Amount = reward.Amount };
        // For item rewards, Amount holds a collectible ID and is narrowed to short for the lookup.
        if (reward.Currency == CurrencyType.ITEMS)
            return new WinCollectibleItem { Item = Pool.Defs.Collectibles.GetItemById((short)reward.Amount) };
        // Any other currency yields null, which is added to AvailableItems as is.
        return null;
    }
}

public class WinItem
{

}

public class WinCurrency : WinItem
{
    public long Amount;
}

public class WinCash : WinCurrency
{

}

public class WinCoins : WinCurrency
{

}

public class WinCollectibleItem : WinItem
{
    public Collectible Item;
}
