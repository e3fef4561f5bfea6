/*
 * Logs the owner out through the platform login manager.
 */
namespace Assets.Scripts.Pool.Controller.Commands
{
    public class OwnerLogoutFromFbCmd : AbstractCommand
    {
        public OwnerLogoutFromFbCmd()
        {
            
        }
        protected override void Execute()
        {
            Pool.Service.Platform.LoginManager.Logout();
        }
    }
}
