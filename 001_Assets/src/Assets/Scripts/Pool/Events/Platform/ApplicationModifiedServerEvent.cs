using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Channels.Events;

namespace Assets.Scripts.Pool.Events.Platform
{
    /// <summary>
    /// The Platform informs us that the Application has changed.
    /// </summary>
    public class ApplicationModifiedServerEvent : AbstractControllerEvent
    {
        /// <summary>
        /// Details of the change to the application.
        /// </summary>
        public ApplicationModifiedEventData Data;

        public ApplicationModifiedServerEvent(ApplicationModifiedEventData data)
        {
            this.Data = data;
        }
    }
}
