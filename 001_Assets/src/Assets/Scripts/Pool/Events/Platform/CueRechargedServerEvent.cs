using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Platform
{
    /// <summary>
    /// The Platform confirms the recharging from a <see cref="RechargeCueRequestCtrlEvent"/>.
    /// </summary>
    public class CueRechargedServerEvent : AbstractControllerEvent
    {
        /// <summary>
        /// Id of the cue that was recharged.
        /// </summary>
        public long CueId;

        public CueRechargedServerEvent(long cueId)
        {
            CueId = cueId;
        }
    }
}
