/*
 * Requests the user's product list from the game message provider; no condition check is
 * overridden.
 */
namespace Assets.Scripts.Pool.Controller.Commands.Platform
{
    public class GetUserProductsCmd : AbstractCommand
    {
        public GetUserProductsCmd()
        {

        }
        protected override void Execute()
        {
            Pool.Service.Platform.GameMsgProvider.GetProducts();
        }
    }
}
