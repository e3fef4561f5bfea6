/*
 * Controller event that wraps UserStatsChangeEventData and passes it to handlers unchanged.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Events;

namespace Assets.Scripts.Pool.Events.User
{
    public class UserStatsChangedServerEvent : AbstractControllerEvent
    {
        public UserStatsChangeEventData Data;

        public UserStatsChangedServerEvent(UserStatsChangeEventData data)
        {
            Data = data;
        }
    }
}
