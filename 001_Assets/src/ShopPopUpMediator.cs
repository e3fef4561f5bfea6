using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller;

public class ShopPopUpMediator : TabsMediator, IPopUpMediator
{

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

        // The camera vault move happens only in the game menu state; DoDestroy checks the same
        // state to reverse it.
        if (Pool.UI.State is GameMenuState)
        {
            Pool.Observer.FireEvent(new CameraToVaultEvent(true));
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (Pool.UI.State is GameMenuState)
        {
            Pool.Observer.FireEvent(new CameraToVaultEvent(false));
        }
    }

    public ShopTab CurrentTab
    {
        // Cast assumes the tab indices follow the ShopTab order: Cues 0, Coins 1, Cash 2.
        get { return (ShopTab)_tabIndex; }
        set { TabIndex = (int)value; }
    }
}
