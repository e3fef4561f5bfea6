/*
 * Event that carries a pocketed ball number. Immediate is false unless the caller passes true.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class BallPocketedEvent : AbstractEvent 
{ 
	public int BallNum;
    public bool Immediate;

	public BallPocketedEvent(int ballNum, bool immediate = false){
		this.BallNum = ballNum;
		this.Immediate = immediate;
	}
}
