/*
 * Base for scene triggers. Subclasses opt in to hits through ShouldRecieveEvents, which returns
 * false by default, and override the mouse handlers, which do nothing here.
 */
using UnityEngine;

public abstract class Trigger : MonoBehaviour
{
    public virtual bool ShouldRecieveEvents(TriggerManager manager, RaycastHit hit)
    {
        return false;
    }

    public virtual void HandleOnMouseButtonDown(TriggerManager manager, RaycastHit hit)
    {
    }

    public virtual void HandleOnMouseButton(TriggerManager manager, RaycastHit hit)
    {
    }

    public virtual void HandleOnMouseButtonClick(TriggerManager manager, RaycastHit hit)
    {
    }
}
