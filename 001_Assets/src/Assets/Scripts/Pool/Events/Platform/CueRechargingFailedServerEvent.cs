using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Platform
{
    /// <summary>
    /// The Platform informs that the recharging has failed.
    /// </summary>
    public class CueRechargingFailedServerEvent : AbstractControllerEvent
    {
        /// <summary>
        /// Id of the cue whose recharge failed.
        /// </summary>
        public long CueId;

        public CueRechargingFailedServerEvent(long cueId)
        {
            CueId = cueId;
        }
    }
}
