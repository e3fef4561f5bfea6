/*
 * Shows a money safe model whose fill level follows the owner's coins and cash. Each amount is
 * compared with a five-step threshold table. Every check destroys the current model and loads the
 * prefab for the computed level. Listeners added in OnInit are removed in DoDestroy, and a login
 * replays both amounts through the same handlers.
 */
using System.Linq;
using Assets.Scripts.Pool;
using Drarorel.Multiplayer;
using UnityEngine;

public class SafeMediator : BaseMediator
{
    private byte currentCoinsLevel = 0;
    private byte currentCashLevel = 0;

    GameObject coinsGo;
    GameObject cashGo;

    /// <summary>
    /// Strict lower bounds: an amount greater than n of these entries selects level n, from 1 to 5.
    /// </summary>
    long[] coinsLevelsValues = new long[5] {
        0,
        500,
        1000,
        5000,
        20000
    };

    long[] cashLevelsValues = new long[5] 
    {
        0,
        20,
        40,
        100,
        200
    };
    
    protected override void OnInit()
    {
        base.OnInit();

        Pool.Observer.AddListener<CoinsChangedEvent>(HandleCoinsChange);
        Pool.Observer.AddListener<CashChangedEvent>(HandleCashChange);

        Pool.Observer.AddListener<OwnerLoggedInEvent>(HandleOwnerLoggedIn);

        // Current amounts are applied right away, so the safe is correct before any change event
        // arrives.
        CheckCoinsGfx(Pool.Model.Owner.Coins);
        CheckCashGfx(Pool.Model.Owner.Cash);
    }

    protected override void DoDestroy()
    {
        Pool.Observer.RemoveListener<CoinsChangedEvent>(HandleCoinsChange);
        Pool.Observer.RemoveListener<CashChangedEvent>(HandleCashChange);
        
        Pool.Observer.RemoveListener<OwnerLoggedInEvent>(HandleOwnerLoggedIn);
    }

    void HandleCashChange(CashChangedEvent e)
    {
        CheckCashGfx(e.newVal);
    }

    void HandleCoinsChange(CoinsChangedEvent e)
    {
        CheckCoinsGfx(e.newVal);
    }

    void CheckCoinsGfx(long value)
    {
        // Counts the thresholds strictly below the amount. For example, 1200 coins exceeds 0, 500
        // and 1000, which gives level 3. An amount of 0 or less gives level 0 and no model, and
        // exactly 20000 gives level 4.
        int newLevel = coinsLevelsValues.Count(t => value > t);

        if (newLevel > 0)
        {
            if (coinsGo != null)
            {
                Destroy(coinsGo);
            }

            coinsGo = GetGfx(CurrencyType.Coins, newLevel);
        }
        else
        {
            if (coinsGo != null)
            {
                Destroy(coinsGo);
            }
        }
    }

    void CheckCashGfx(long value)
    {
        // Same rule for cash; for example, 50 exceeds 0, 20 and 40, which gives level 3.
        int newLevel = cashLevelsValues.Count(t => value > t);

        if (newLevel > 0)
        {
            if (cashGo != null)
            {
                Destroy(cashGo);
            }

            cashGo = GetGfx(CurrencyType.Cash, newLevel);
        }
        else
        {
            if (cashGo != null)
            {
                Destroy(cashGo);
            }
        }
    }

    /// <summary>
    /// Loads MoneySafeHC plus the level for cash, or MoneySafeSC plus the level for coins, from
    /// Resources and instantiates it. Any other currency returns null.
    /// </summary>
    GameObject GetGfx(CurrencyType currency, int level)
    {
        switch (currency)
        {
            case CurrencyType.Cash:
                var cashPrefab = Resources.Load<GameObject>("Prefabs/MoneySafe/MoneySafeHC" + level);
                return Instantiate(cashPrefab);
            case CurrencyType.Coins:
                var coinsPrefab = Resources.Load<GameObject>("Prefabs/MoneySafe/MoneySafeSC" + level);
                return Instantiate(coinsPrefab);
        }

        return null;
    }

    /// <summary>
    /// Rebuilds both models from the new owner's current cash and coins by passing fresh change
    /// events to the usual handlers.
    /// </summary>
    void HandleOwnerLoggedIn(OwnerLoggedInEvent e)
    {
        HandleCashChange(new CashChangedEvent(0, Pool.Model.Owner.Cash));
        HandleCoinsChange(new CoinsChangedEvent(0, Pool.Model.Owner.Coins));
    }
}
