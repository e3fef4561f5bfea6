/*
 * Empty marker class with no fields, not derived from AbstractEvent.
 */
namespace Assets.Scripts.Pool.Events.FreeCoin
{
    public class FreeCoinViewedEvent
    {

    }
}
