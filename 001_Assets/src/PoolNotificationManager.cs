/*
 * Holds notifications back while the UI is in WheelOfFortuneState: each one is queued by type and
 * its type is recorded. On the next UI state change that allows notifications, one queued item per
 * recorded type is shown, in recording order.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Common.View;
using Assets.Scripts.Pool;



public class PoolNotificationManager : NotificationManager
{
    private List<int> _delayedTypes = new List<int>();

    public override void Init(List<List<int>> typeSpecificationsList)
    {
        base.Init(typeSpecificationsList);
        Pool.UI.OnStateChange += HandleChangeState;
    }

    void HandleChangeState(AbstractViewState oldS, AbstractViewState newS)
    {
        if(canShowNotification(Pool.UI.State))
        {
            // Show does not add to _delayedTypes here because the state now allows showing, so the
            // list is not changed during enumeration. A type recorded twice dequeues twice.
            foreach(int type in _delayedTypes)
            {
                Show(typeToQueue[type].Dequeue());
            }
            _delayedTypes.Clear();
        }
    }

    public override void Show(NotificationData data)
    {
        if(!canShowNotification(Pool.UI.State))
        {
            typeToQueue[data.Type].Enqueue(data);
            _delayedTypes.Add(data.Type);
            return;
        }
        base.Show(data);
    }

    private bool canShowNotification(AbstractViewState state)
    {
        if(state is WheelOfFortuneState)
        {
            return false;
        }
		return true;
    }
}
