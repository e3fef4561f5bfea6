using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Rooms.Messages;

namespace Assets.Scripts.Pool.Events.Match
{
    /// <summary>
    /// Not persisted, so it is meant for the moment it is raised.
    /// </summary>
    public class SendShotRequestCtrlEvent : NonPersistingControllerEvent
    {
        public ShotStartData Data;

        /// <summary>
        /// Creates new shot event.
        /// </summary>
        /// <param name="data">The data of the requested shot.</param>
        public SendShotRequestCtrlEvent(ShotStartData data)
        {
            this.Data = data;
        }
    }
}
