/*
 * Event that carries aim data, with no room id or timestamp attached.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Messages;

namespace Assets.Scripts.Pool.Events.Match
{
    class PlayerChangedAimEvent : AbstractEvent
    {
        public AimData Data;

        public PlayerChangedAimEvent(AimData data)
        {
            this.Data = data;
        }
    }
}
