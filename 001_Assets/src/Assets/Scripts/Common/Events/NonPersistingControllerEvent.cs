/*
 * Controller event type adding no members to AbstractControllerEvent.
 */
namespace Assets.Scripts.Common.Events
{
	public class NonPersistingControllerEvent : AbstractControllerEvent
	{
	}
}
