/*
 * Event that carries a Unity touch and a screen-space position.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class AimBallSecondFingerEvent : AbstractEvent {
    public Touch t;
    public Vector2 pos;

    public AimBallSecondFingerEvent(Touch t, Vector2 pos) {
        this.t = t;
        this.pos = pos;
    }
}
