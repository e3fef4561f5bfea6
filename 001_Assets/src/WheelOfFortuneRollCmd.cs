/*
 * Records a rolled prize on the owner's Gatcha, where WheelOfFortuneClaimCurrencyRewardCmd later
 * reads it, then calls Roll and fires a coin-won event only for Coin prizes.
 */
using Assets.Scripts.Pool;
using Drarorel.Multiplayer;
using UnityEngine;

public class WheelOfFortuneRollCmd : AbstractCommand
{
    Money prize;
    public WheelOfFortuneRollCmd(Money prize)
    {
        this.prize = prize;
    }

    protected override void Execute()
    {
        Pool.Model.Owner.Gatcha.Prize = prize;
        Debug.Log(prize.Currency + ", amount : " + prize.Amount);
        Pool.Model.Owner.Gatcha.Roll();

        if (prize.Currency == CurrencyType.Coin)
        {
            Pool.Observer.FireEvent(new CoinsWonInWheelOfFortuneEvent(prize.Amount));
        }
    }
}
