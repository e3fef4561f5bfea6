/*
 * Event that carries a screen point to test, with the same Id and PointerId fields that
 * PointInUiNotifyEvent holds.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class PointInUICheckEvent : AbstractEvent 
{ 
    public Vector2 Point;
    public string Id;
    public int PointerId;

    public PointInUICheckEvent(Vector2 point, string id, int pointerId)
    {
    
		this.Point = point;
		this.Id = id;
        this.PointerId = pointerId;
	}

}
