/*
 * Event holding one ShotResultData object in a public Data field, set by the constructor.
 */
using Drarorel.Multiplayer.Rooms.Messages;

namespace Assets.Scripts.Pool.Events.AI
{
    public class ShotResultEvent : AbstractEvent
    {
        public ShotResultData Data;

        public ShotResultEvent(ShotResultData data)
        {
            this.Data = data;
        }
    }
}
