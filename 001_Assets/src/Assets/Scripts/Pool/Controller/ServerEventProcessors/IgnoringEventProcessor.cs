/*
 * Consumes events of any controller event type without acting on them, writing only a debug log
 * entry with the event's runtime type name.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Diagnostics;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors
{
    class IgnoringEventProcessor<TEvent> : SingleEventProcessor<TEvent> where TEvent : AbstractControllerEvent
    {
        public IgnoringEventProcessor()
        {
        }

        public override void ProcessEvent(TEvent e)
        {
            Logger.WriteDebug(
                "IgnoringEventProcessor.ProcessEvent",
                "Ignored " + e.GetType().ToString());
        }
    }
}
