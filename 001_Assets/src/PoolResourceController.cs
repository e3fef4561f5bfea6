/*
 * Checks and changes the owner's coin and cash balances. ChangeResources applies a delta through
 * the owner model, uses the reason and the sign of the delta to decide whether to show a currency
 * notification and whether the update is silent, and then fires a ResourcesSpentEvent. Only Coin
 * and Cash are handled; other currency types read as zero and are never changed.
 */
using System.Collections.Generic;

using Drarorel.Multiplayer;

using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;

public class PoolResourceController
{
    /// <summary>
    /// GetKeyByReason builds notification keys from member names through ToString, so renaming a
    /// member changes its key.
    /// </summary>
    public enum Reason
    {
        None = 0,
        Selling = 1,
        WheelOfFortune = 2,
        CardsReward = 3,
        Win = 4,
        Lose = 5,
        Buying = 6,
        Bet = 7,
        BallStreak = 8,
        Trickshot = 9,
        Invisible = 10,
        LevelUp = 11,
        FreeCoin = 12,
        Bundle = 13,
        Recharge = 14,
        MinigameEntry = 15,
        DailyChallengeReward = 16,
    }

    public ResourceException CanSpendCurrency(CurrencyType name, long value, Reason reason = Reason.None)
    {
        long currentAmount = GetAmountByName(name);
        // An amount equal to the balance passes. Example: with 30 coins held, a request for 50
        // gives one ResourceError with a shortfall of 20. For a currency other than Coin or Cash,
        // any positive value fails.
        if (currentAmount < value)
        {
            var e = new List<ResourceError>() { new ResourceError(name, value - currentAmount, reason) };
            return new ResourceException(e);
        }
        return null;
    }
    public void ChangeResources(CurrencyType name, long delta, Reason reason)
    {
        // The silent flag is computed before the balance changes, and it is true whenever a
        // notification is about to be shown.
        SetAmountByName(name, delta, SilentUpdate(name, reason, delta));

        if (ShowNotification(name, reason, delta))
        {
            var notification = new CurrencyData()
            {
                Amount = delta,
                Currency = name,
                Text = GetKeyByReason(reason)
            };
            Pool.Notifications.Show(notification);
        }

        // The event carries the negated delta, so a gain of 100 is reported as -100.
        Pool.Observer.FireEvent(new ResourcesSpentEvent(name, -delta));
    }

    private string GetKeyByReason(Reason reason)
    {
        // None, CardsReward, FreeCoin and Recharge have no case and keep this default key.
        string key = "Notifications/Resources/None";
        switch (reason)
        {
            case Reason.Selling:
                key = "Notifications/CurrencyNotification/CueSold";
                break;
            case Reason.Buying:
            case Reason.Bundle:
                key = "Notifications/CurrencyNotification/Purchase";
                break;
            case Reason.WheelOfFortune:
            case Reason.Win:
            case Reason.Lose:
            case Reason.Bet:
            case Reason.BallStreak:
            case Reason.Trickshot:
            case Reason.Invisible:
            case Reason.LevelUp:
            case Reason.MinigameEntry:
            case Reason.DailyChallengeReward:
                key = "Notifications/Resources/" + reason.ToString();
                break;
        }
        return key;
    }

    public long GetAmountByName(CurrencyType name)
    {
        switch (name)
        {
            case CurrencyType.Coin:
                return Pool.Model.Owner.Coins;
            case CurrencyType.Cash:
                return Pool.Model.Owner.Cash;
        }
        return 0;
    }

    private bool SilentUpdate(CurrencyType resource, Reason reason, long delta)
    {
        if (reason == Reason.WheelOfFortune ||
            reason == Reason.CardsReward ||
            reason == Reason.LevelUp || 
            reason == Reason.FreeCoin ||
            reason == Reason.Bet ||
            reason == Reason.Win || 
            reason == Reason.MinigameEntry || 
            reason == Reason.DailyChallengeReward ||
            reason == Reason.Recharge)
        {
            return true;
        }
        // For the remaining reasons, the update is silent exactly when a notification will be
        // shown. Example: selling for +500 coins is silent and notified with the CueSold key,
        // while buying at -200 is neither silent nor notified.
        return ShowNotification(resource, reason, delta);
    }
    private bool ShowNotification(CurrencyType resource, Reason reason, long delta)
    {
        if (reason == Reason.Invisible ||
            reason == Reason.WheelOfFortune ||
            reason == Reason.CardsReward ||
            reason == Reason.LevelUp ||
            reason == Reason.FreeCoin ||
            reason == Reason.Bet ||
            reason == Reason.Win || 
            reason == Reason.MinigameEntry || 
            reason == Reason.DailyChallengeReward ||
            reason == Reason.Recharge)
        {
            return false;
        }

        switch (resource)
        {
            case CurrencyType.Coin:
            case CurrencyType.Cash:
                // Only gains are notified; a spend or a zero delta shows nothing.
                return delta > 0L;
        }
        return false;
    }

    private void SetAmountByName(CurrencyType currency, long delta, bool silently = false)
    {
        switch (currency)
        {
            case CurrencyType.Coin:
                Pool.Model.Owner.AddCoins(delta, silently);
                break;
            case CurrencyType.Cash:
                Pool.Model.Owner.AddCash(delta, silently);
                break;
        }
    }
}
