/*
 * Event that carries a ball-to-ball collision velocity and a maximum velocity to scale it against.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class BallCollidedWithOtherBallEvent : AbstractEvent 
{
	public float velocity;
	public float maxVelocity;	

	public BallCollidedWithOtherBallEvent(float velocity, float maxVelocity){
		this.velocity = velocity;
		this.maxVelocity = maxVelocity;
	}

}
