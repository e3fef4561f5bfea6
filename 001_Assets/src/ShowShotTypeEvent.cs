/*
 * Event carrying a shot type from the DPPE AI namespace.
 */
using Drarorel.DPPE.ai;

public class ShowShotTypeEvent : AbstractEvent
{
	public ShotType type;
	
	public ShowShotTypeEvent(ShotType type)
	{
		this.type = type;
	}
}
