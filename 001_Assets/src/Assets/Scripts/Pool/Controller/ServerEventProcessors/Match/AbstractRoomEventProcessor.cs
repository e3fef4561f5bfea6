/*
 * Base for room-scoped server events. The sealed ProcessEvent drops any event whose IsStillValid
 * check fails, logging a warning with the event's room ID and the room manager's current room ID.
 * Only valid events reach the subclass's ProcessRoomEvent, and because ProcessEvent is sealed no
 * subclass can skip the check.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Drarorel.Diagnostics;
using Drarorel.Rooms;
using Drarorel.Runtime;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    public abstract class AbstractRoomEventProcessor<TEvent> : SingleEventProcessor<TEvent>
        where TEvent : AbstractRoomServerEvent
    {
        protected abstract void ProcessRoomEvent(TEvent e);

        protected AbstractRoomEventProcessor()
        { }

        public sealed override void ProcessEvent(TEvent e)
        {
            if (!e.IsStillValid())
            {
                Logger.WriteWarning(
                    "AbstractRoomEventProcessor.ProcessEvent",
                    "Room ID mismatch. Event room ID: " + e.RoomId + ", current room ID: " + InstanceProvider.Get<RoomManagerBase<PlatformRoomClient, PoolGameUser>>().CurrentRoomID);
                return;
            }

            ProcessRoomEvent(e);
        }
    }
}
