/*
 * Buffers incoming RoomMessage objects in a SyncQueue and drains them on a 100 ms context timer,
 * so arrival and processing are decoupled. Each drained message is debug-logged and then
 * dispatched to the locator's Perform on the main thread.
 */
using System;
using Drarorel.Core;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Collections;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Rooms.Runtime;

namespace Drarorel.Runtime.Events
{
    /// <summary>
    /// Consumer of incoming messages from the server.
    /// </summary>
    sealed class EventDataConsumer : IContext
    {
        /// <summary>
        /// Shared between IncomingEvent, which adds messages, and OnTimer, which removes them.
        /// </summary>
        SyncQueue<RoomMessage> events;
        EventDataLocator locator;

        internal EventDataConsumer(EventDataLocator locator)
        {
            this.locator = locator;

            events = new SyncQueue<RoomMessage>();
        }

        internal EventDataLocator Locator { get { return locator; } }

        //IContext

        public string Name
        {
            get { return "EventDataConsumer"; }
        }

        public bool TimerEnabled { get { return true; } }

        public int TimerIntervalMilis { get { return 100; } }

        public void OnTimer()
        {
            // A cheap early exit on most ticks when nothing has arrived.
            if (events.Count == 0)
                return;

            RoomMessage rm;
            // Draining stops when Dequeue yields null; messages enqueued while draining are
            // handled in this same pass.
            while ((rm = events.Dequeue()) != null)
            {                
                ProcessEvent(rm);
            }
        }

        private void ProcessEvent(RoomMessage evt)
        {
            if (evt == null)
            {
                Logger.WriteWarning("EventDataConsumer.ProcessEvent", "Null RoomMessage object!");
                return;
            }

			// The message text is built only when debug logging is on; the numeric message type is
			// sent separately as Value1.
			if (Logger.IsDebugEnabled)
				Logger.WriteDebug("EventDataConsumer.ProcessEvent", "v1:rmType" + Environment.NewLine +
									   "RoomMessageData: " + (evt.Data == null ? "null" : evt.Data.ToString()),
								  null, null, default(LogOutputFlags), new CustomLogEventData { Value1 = (long)evt.Type });

            // The catch covers lookup or cast failures of the dispatcher and logs the message type
            // and data.
            try
            {
                ((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute
                (
                    () => locator.Perform(evt)
                );
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "EventDataConsumer.ProcessEvent", "Client error processing RoomMessage of type " + evt.Type + " received. " + Environment.NewLine 
                                    + "RoomMessageData: " + (evt.Data == null ? "null" : evt.Data.ToString()));
            }
        }

        /// <summary>
        /// The time argument is not used; only the message is queued.
        /// </summary>
        internal void IncomingEvent(DateTime time, RoomMessage message)
        {
            events.Enqueue(message);
        }
    }
}
