/*
 * Controller event that wraps GameModifiedEventData and passes it to handlers unchanged.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Games.Events;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class GameModifiedServerEvent : AbstractControllerEvent
    {
        public GameModifiedEventData Data;

        public GameModifiedServerEvent(GameModifiedEventData data)
        {
            Data = data;
        }
    }
}
