using Assets.Scripts.Pool.Model;

namespace Assets.Scripts.Pool.Events
{
    /// <summary>
    /// Carries a free coin state that includes a time stamp, unlike FreeCoinStateServerEvent.
    /// </summary>
    public class FreeCoinsStateUpdateEvent : AbstractEvent
    {
        public TimeStampedFreeCoinsState State;
        /// <summary>
        /// Set when every coin shown is to be built again; false unless the firer sets it.
        /// </summary>
        public bool isForceUpdate;

        public FreeCoinsStateUpdateEvent(TimeStampedFreeCoinsState state)
        {
            State = state;
        }
    }
}
