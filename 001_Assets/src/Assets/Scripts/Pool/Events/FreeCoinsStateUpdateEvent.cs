using Assets.Scripts.Pool.Model;

namespace Assets.Scripts.Pool.Events
{
    /// <summary>
    /// Carries a free coin state that includes a time stamp, unlike FreeCoinStateServerEvent.
    /// </summary>
    public class FreeCoinsStateUpdateEvent : AbstractEvent
    {
        public TimeStampedFreeCoinsState State;

        public FreeCoinsStateUpdateEvent(TimeStampedFreeCoinsState state)
        {
            State = state;
        }
    }
}
