/*
 * Tabbed owner-info screen that wires a back button. When its profile tab is created, it fills
 * that tab with the owner's stats and attractivity from Pool.Model.Owner.
 */
using UnityEngine;
using Assets.Scripts.Pool;
using Assets.Scripts.Common.View.Mediators;

public class OwnerInfoBaseMediator : TabsMediator
{
    protected ProfileMediator profileMediator;

    protected override void OnInit()
    {
        base.OnInit();
        // Runs after base.OnInit; subclasses override SetListeners and call base to keep the back
        // button.
        SetListeners();
    }

    protected virtual void SetListeners()
    {
        AttachButtonListener("ButtonBack", Destroy);
    }


    protected virtual void UpdateProfile()
    {
        if (profileMediator != null)
        {
            profileMediator.Stats = Pool.Model.Owner.Stats;
            profileMediator.Attractivity = Pool.Model.Owner.Attractivity;
        }
    }

    protected override void OnTabCreated(int index, TabMediator tab)
    {
        if ((BaseMediator)tab is ProfileMediator)
        {
            profileMediator = (BaseMediator)tab as ProfileMediator;
            UpdateProfile();
        }
    }
}
