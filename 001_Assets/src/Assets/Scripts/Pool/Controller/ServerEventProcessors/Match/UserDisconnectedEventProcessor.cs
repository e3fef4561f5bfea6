using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer.Client;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    /// <summary>
    /// Handles the user-disconnected room event by doing nothing, so the event is consumed without
    /// any client reaction.
    /// </summary>
    class UserDisconnectedEventProcessor : AbstractRoomEventProcessor<UserDisconnectedServerEvent>
    {
        public UserDisconnectedEventProcessor()
        {
        }

        protected override void ProcessRoomEvent(UserDisconnectedServerEvent e)
        {
        }
    }
}
