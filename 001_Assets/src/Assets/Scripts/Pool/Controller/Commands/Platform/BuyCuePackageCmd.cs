/*
 * Requests a cue package purchase by the package's ID and overrides the condition check with a
 * price test.
 */
using Drarorel.Multiplayer.Products;
namespace Assets.Scripts.Pool.Controller.Commands.Platform
{
    public class BuyCuePackageCmd : AbstractCommand
    {
        readonly CuePackage cuePackage;
        public BuyCuePackageCmd(CuePackage cuePackage)
        {
            this.cuePackage = cuePackage;
        }
        protected override void Execute()
        {
            Pool.Service.Platform.GameMsgProvider.BuyCuePackage(cuePackage.ID);
        }

        /// <summary>
        /// Affordability is judged against the package's "buy" price, in that price's own currency,
        /// by the resource controller.
        /// </summary>
        protected override ExceptionEventBase CheckConditions()
        {
            var price = cuePackage.GetPrice("buy");
            var cost = price.Value.Amount;
            return Pool.Controller.Resources.CanSpendCurrency(price.Value.Currency, cost);
        }
    }
}
