using UnityEngine;
using Assets.Scripts.Pool;

/// <summary>
/// Base for owner info dialogs; fills the profile tab from the owner's model when that tab is
/// created.
/// </summary>
public class OwnerInfoBaseMediator : TabsMediator
{
    protected ProfileMediator profileMediator;

    protected override void SetListeners()
    {
        OnClickHandlers.Add("ButtonBack", Destroy);
        base.SetListeners();
    }


    protected virtual void UpdateProfile()
    {
        // The profile tab may not exist yet; OnTabCreated calls this again once it does.
        if (profileMediator != null)
        {
            profileMediator.Stats = Pool.Model.Owner.Stats;
            profileMediator.Attractivity = Pool.Model.Owner.Attractivity;
        }
    }

    protected override void OnTabCreated(int index, TabMediator tab)
    {
        if (tab is ProfileMediator)
        {
            profileMediator = tab as ProfileMediator;
            UpdateProfile();
        }
    }
}
