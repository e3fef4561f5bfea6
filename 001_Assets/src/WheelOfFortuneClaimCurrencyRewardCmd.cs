/*
 * Credits the owner's stored wheel-of-fortune prize through the resource controller with the
 * WheelOfFortune reason; CheckConditions returns an error when no prize is stored.
 */
using Assets.Scripts.Pool;

public class WheelOfFortuneClaimCurrencyRewardCmd : AbstractCommand
{
    public WheelOfFortuneClaimCurrencyRewardCmd()
    {

    }

    protected override void Execute()
    {
        // Only Coin and Cash are credited; any other currency matches no case and changes nothing,
        // and the prize stays stored on Gatcha afterwards.
        var prize = Pool.Model.Owner.Gatcha.Prize;
        switch (prize.Currency)
        {
            case Drarorel.Multiplayer.CurrencyType.Coin:
                {
                    Pool.Controller.Resources.ChangeResources(Drarorel.Multiplayer.CurrencyType.Coin, Pool.Model.Owner.Gatcha.Prize.Amount, PoolResourceController.Reason.WheelOfFortune);
                    break;
                }
            case Drarorel.Multiplayer.CurrencyType.Cash:
                {

                    Pool.Controller.Resources.ChangeResources(Drarorel.Multiplayer.CurrencyType.Cash, Pool.Model.Owner.Gatcha.Prize.Amount, PoolResourceController.Reason.WheelOfFortune);
                    break;
                }
        }
    }

    protected override ExceptionEventBase CheckConditions()
    {
        if (Pool.Model.Owner.Gatcha.Prize == null)
        {
            return new ExceptionEventBase();
        }
        return base.CheckConditions();
    }
}
