/*
 * Catch-all scene trigger. It accepts every raycast hit, fires ClickedInSceneEvent with the hit on
 * a click, and fires TouchedIntoSceneEvent when the mouse button goes down.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.UI;
using UnityEngine;

public class ClickTrigger : Trigger
{
    public override bool ShouldRecieveEvents(TriggerManager manager, RaycastHit hit)
    {
        // Unlike the name-matching triggers, this accepts every hit, including one with no
        // collider.
        return true;
    }

    public override void HandleOnMouseButtonClick(TriggerManager manager, RaycastHit hit)
    {
        base.HandleOnMouseButtonClick(manager, hit);
        Pool.Observer.FireEvent(new ClickedInSceneEvent(hit));
    }

    public override void HandleOnMouseButtonDown(TriggerManager manager, RaycastHit hit)
    {
        base.HandleOnMouseButtonDown(manager, hit);
        Pool.Observer.FireEvent(new TouchedIntoSceneEvent());
    }
}
