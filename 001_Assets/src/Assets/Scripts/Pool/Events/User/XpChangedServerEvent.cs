/*
 * Controller event that wraps XPChangeEventData and passes it to handlers unchanged, without
 * converting it.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
using Drarorel.Multiplayer.Events;

namespace Assets.Scripts.Pool.Events.User
{
    public class XpChangedServerEvent : AbstractControllerEvent
    {
        public XPChangeEventData Data;

        public XpChangedServerEvent(XPChangeEventData data)
        {
            Data = data;
        }
    }
}
