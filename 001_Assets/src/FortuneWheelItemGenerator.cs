/*
 * Turns a list of prizes into wheel item data and hands that data to wheel item mediators. The
 * constructor converts each prize by its position. GetRandomElement wraps an index into the first
 * twelve entries and copies that entry's icon id, index and text into the item.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.View;
using Drarorel.Multiplayer;

public class FortuneWheelItemGenerator
{
    private const int AvailableSlots = 20;

    List<String> icons;
    int generatedLength = 17;
    int CashItmes = 2;
    int CollectionItems = 1;
    int seed;
    
    ItemsPrize[] generatedItems;
    ItemsPrize[] coinPrizes;
    int[]        coinPrizesValue;

    int updradeIndex, coinIndex, cashIndex;

    public int ItemIndex = 0;
    readonly int firstSlot;
    int MaxImportantItems;
    long _coinsMin, _coinsMax;

    public FortuneWheelItemGenerator(List<Money> prizes)
    {
        InitPriseIdList();

        this.generatedItems = new ItemsPrize[prizes.Count];

        for (int i = 0; i < prizes.Count; i ++)
        {
            generatedItems[i] = generateItemByMoney(prizes[i],i);
        }
    }

    private void InitPriseIdList()
    {
        this.icons = new List<String>();
        icons.Add(WFItems.CASH1);
        icons.Add(WFItems.COINS1);
        icons.Add(WFItems.COINS2);
        icons.Add(WFItems.COINS3);
     }

  


    /// <summary>
    /// Cash maps to the cash skin. Coins cycle through the icon list by position, so position 5
    /// uses icons[1], COINS1. Inventory items use the star skin. Other currencies leave Id null and
    /// Amount zero.
    /// </summary>
    private ItemsPrize generateItemByMoney(Money m, int index)
    {           
        var res = new ItemsPrize();

        switch (m.Currency)
        {
            case CurrencyType.Cash:
                res.Id = WFItems.CASH1;
                res.Amount = m.Amount;
                res.Type = CurrencyType.Cash;
                break;
            case CurrencyType.Coin:
                res.Id = icons[index%4];
                res.Amount = m.Amount;
                res.Type = CurrencyType.Coin;
                break;
            case CurrencyType.InventoryItem:
                res.Id = WFItems.STARS;
                res.Amount = m.Amount;
                res.Type = CurrencyType.Coin;
                break;
        }
        return res;
    }



    public void GetRandomElement(FortuneWheel3DItemMediator item, int index)
    {
        // Wraps the index into 0 to 11: 25 gives 1, and -1 stays -1 under C#'s remainder and
        // becomes 11. The prize list needs at least twelve entries.
        index %= 12;
        if (index < 0)
            index += 12;
        item.IconId = generatedItems[index].Id;
        item.index = index;
        item.Text = generatedItems[index].Text;
    }
}
