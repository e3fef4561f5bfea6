/*
 * Queues controller events and hands them to the FSM's current state. DispatchEvent runs on the
 * main thread, adds the event and tries it at once when no transition is under way. EmitAllEvents
 * retries every pending event, and an event stays queued until a processor calls
 * SetEventProcessed. Init must run first, because it creates the queue.
 */
using System;
using System.Collections.Generic;
using Drarorel;
using Drarorel.Runtime;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm;

namespace Assets.Scripts.Pool.Controller.ServerEventRouter
{
    public class EventRouter
    {
        private Fsm fsm;
        private List<AbstractControllerEvent> eventList;

        public EventRouter()
        {

        }

        public void Init(Fsm fsm)
        {

            this.eventList = new List<AbstractControllerEvent>();
            this.fsm = fsm;
        }

        public void EmitAllEvents()
        {
            if (fsm.CurrentTransition == TransitionType.None)
            {
                // The loop iterates over a copy of the list, because processing may call
                // SetEventProcessed and change eventList during the loop.
                foreach (var e in eventList.ToArray())
                {
                    try
                    {
                        fsm.CurrentState.TryProcessEvent(e);
                    }
                    catch (Exception exc)
                    {
                        // An exception is logged per event, and the event stays queued for the
                        // next emit.
                        Drarorel.Diagnostics.Logger.WriteError(exc, "EventRouter.EmitAllEvents", "Error when processing ctrl event " + e.GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Remove processed event from event list.
        /// Call it after event was processed.
        /// </summary>
        public void SetEventProcessed(AbstractControllerEvent e)
        {
            if (eventList.Contains(e))
                eventList.Remove(e);
            else
                Drarorel.Diagnostics.Logger.WriteWarning("EventRouter.SetEventProcessed", string.Format("Event {0} not in eventList.", e.ToString()));
        }

        public void DispatchEvent(AbstractControllerEvent e)
        {
            ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
            {
                Drarorel.Diagnostics.Logger.WriteDebug("EventRouter.DispatchEvent", "Router received event: " + e.GetType().ToString() + "   " + e.GetHashCode());
                eventList.Add(e);
                // The event is queued before this check, so one that arrives during a transition
                // or with no state waits for EmitAllEvents.
                if (fsm.CurrentTransition == TransitionType.None && fsm.CurrentState != null)
                {
                    try
                    {
                        fsm.CurrentState.TryProcessEvent(e);
                    }
                    catch (Exception exc)
                    {
                        Drarorel.Diagnostics.Logger.WriteError(exc, "EventRouter.DispatchEvent", "Error when processing ctrl event " + e.GetType().Name);
                    }
                }
            });
        }

        public void Reset()
        {
            // Pending events are dropped without being processed.
            eventList.Clear();
        }
    }

}
