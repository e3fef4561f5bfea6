/*
 * Event that carries shot start data, without the room id or timestamp.
 */
using Drarorel.Multiplayer.Rooms.Messages;

namespace Assets.Scripts.Pool.Events.Match
{
    class PlayerShotEvent : AbstractEvent
    {
        public ShotStartData ShotStartData;

        public PlayerShotEvent(ShotStartData shotStartData)
        {
            ShotStartData = shotStartData;
        }
    }
}
