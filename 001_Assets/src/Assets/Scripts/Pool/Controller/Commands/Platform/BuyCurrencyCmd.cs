/*
 * Passes a whole store product to the game message provider as a currency package purchase; no
 * affordability check is overridden here.
 */
using Drarorel.Multiplayer.Providers.Store;
namespace Assets.Scripts.Pool.Controller.Commands.Platform
{
    public class BuyCurrencyCmd : AbstractCommand
    {
        private StoreProduct product;
        public BuyCurrencyCmd(StoreProduct product)
        {
            this.product = product;
        }

        protected override void Execute()
        {
            Pool.Service.Platform.GameMsgProvider.BuyCurrencyPackage(product);
        }
    }
}
