/*
 * The constructor sets nothing, so Type and IsOwners keep their defaults until assigned.
 */
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.Rules;


public class ShotFailEvent : AbstractEvent
{
	public ShotResultStatus Type;
	public bool IsOwners;

	public ShotFailEvent()
	{
		
	}
}
