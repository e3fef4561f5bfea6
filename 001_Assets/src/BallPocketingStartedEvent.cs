/*
 * Event that carries a scene Ball (not the simulation ball), a pocket number, a Vector3 velocity
 * and a maximum velocity.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;


public class BallPocketingStartedEvent : AbstractEvent 
{
	public Ball b;
	public Vector3 velocity;
	public float maxVelocity;
	public int pocketNumber;

	public BallPocketingStartedEvent(Ball b, int pocketNumber, Vector3 velocity, float maxVelocity){
		this.b = b;
		this.pocketNumber = pocketNumber;
		this.velocity = velocity;
		this.maxVelocity = maxVelocity;
	}
}
