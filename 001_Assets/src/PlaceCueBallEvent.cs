/*
 * Event with no payload, so the type alone is the signal.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class PlaceCueBallEvent : AbstractEvent
{
    public PlaceCueBallEvent() { } 
}
