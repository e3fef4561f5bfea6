/*
 * Asks the platform login manager for a Facebook login.
 */
using Assets.Scripts.Pool;

public class OwnerLoginToFbCmd : AbstractCommand
{
    public OwnerLoginToFbCmd()
    {

    }
    protected override void Execute()
    {
        Pool.Service.Platform.LoginManager.LoginFacebook();
    }
}
