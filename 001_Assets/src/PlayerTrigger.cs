/*
 * Club trigger that reacts only to hits on a collider with the same name as its own GameObject,
 * and on click asks the club menu to open the user profile.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;
using UnityEngine;


public class PlayerTrigger : Trigger
{
    public override bool ShouldRecieveEvents(TriggerManager manager, RaycastHit hit)
    {
        // A hit without a collider never matches.
        if (hit.collider == null)
            return false;

        return hit.collider.name == name;
    }

    public override void HandleOnMouseButtonClick(TriggerManager manager, RaycastHit hit)
    {
        Debug.Log("HandleOnMouseButtonClick");
        base.HandleOnMouseButtonClick(manager, hit);
        Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.UserProfile));
    }
}
