/*
 * Event that carries a scene Ball, the Collider involved, a scalar velocity and a maximum
 * velocity.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

public class CueBallPocketingStartedEvent : AbstractEvent 
{
	public Ball b;
	public Collider c;
	public float velocity;
	public float maxVelocity;

	public CueBallPocketingStartedEvent(Ball b, Collider c, float velocity, float maxVelocity){
		this.b = b;
		this.c = c;
		this.velocity = velocity;
		this.maxVelocity = maxVelocity;
	}
}
