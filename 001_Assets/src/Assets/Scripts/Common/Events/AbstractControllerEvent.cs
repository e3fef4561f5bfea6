
/*
 * Base type for controller events, adding nothing to AbstractEvent.
 */
namespace Assets.Scripts.Common.Events
{
    public class AbstractControllerEvent : AbstractEvent
    {
    }
}
