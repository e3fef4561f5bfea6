/*
 * Event that carries an in-UI boolean with an Id and a PointerId, matching the fields of
 * PointInUICheckEvent.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class PointInUiNotifyEvent : AbstractEvent 
{ 
	public PointInUiNotifyEvent(bool isInUI, string id, int pointerId){
		this.IsInUI = isInUI;
		this.Id = id;
        this.PointerId = pointerId;
	}

	public bool IsInUI;

	public string Id;

    public int PointerId;

}
