/*
 * Event that carries an aiming state, and a shot flag that is false unless passed.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class AimingStatusEvent : AbstractEvent
{
    public AimingStatusState State;
    public bool IsShot;
    public AimingStatusEvent(AimingStatusState state, bool isShot = false)
    {
        State = state;
        IsShot = isShot;
    }
}
