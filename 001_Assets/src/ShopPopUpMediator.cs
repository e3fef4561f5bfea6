/*
 * Runs the shop popup on top of the tab mediator. Init wires the back button to Destroy, closes
 * the top bar menus and may move the camera to the vault. CurrentTab reads the tab index as a
 * ShopTab and writes it back through TabIndex.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Controller.AppFsm;

public class ShopPopUpMediator : TabsMediator, IPopUpMediator
{

    /// <summary>
    /// The values follow tab index order, so Cues is 0, Coins is 1 and Cash is 2.
    /// </summary>
    public enum ShopTab
    {
        Cues,
        Coins,
        Cash
    }

    protected override void OnInit()
    {
        base.OnInit();
        AttachButtonListener("ButtonBack", Destroy);

        Pool.UI.GetInstance<TopBarMediator>().CloseMenus();

        // The camera vault move happens only in the club state; DoDestroy checks the same
        // state to reverse it.
        if (Pool.Controller.Fsm.CurrentState is ClubStateCtrl)
        {
            Pool.Observer.FireEvent(new CameraToVaultEvent(true));
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (Pool.Controller.Fsm.CurrentState is ClubStateCtrl)
        {
            Pool.Observer.FireEvent(new CameraToVaultEvent(false));
        }
    }

    public ShopTab CurrentTab
    {
        get { return (ShopTab)tabIndex; }
        set { TabIndex = (int)value; }
    }
}
