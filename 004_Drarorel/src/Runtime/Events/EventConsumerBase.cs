/*
 * Accepts batches of events from the server, drops any whose ID is not above the last ID seen for
 * that server type, and queues the rest. OnTimer later drains the queue and hands each event to
 * the EventLocator resolved from ContainerProvider, logging failures rather than rethrowing them.
 * Reset replaces the per-server-type marks, so IDs that were seen earlier are accepted again.
 */
using System;
using System.Collections.Concurrent;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Framework.Core.Runtime.Events;
using Drarorel.Plugins;
using Drarorel.Principal;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Events {
    public abstract class EventConsumerBase : IEventConsumer, IContext {
        static bool suspend = false;
        ConcurrentQueue<Event> events = new ConcurrentQueue<Event>();
        /// <summary>
        /// Highest event ID accepted so far, per server type byte.
        /// </summary>
        SyncTable<byte, int> lastReceivedEventIDs = new SyncTable<byte, int>();

        public EventConsumerBase() {
        }

        internal EventLocator Locator { get { return ContainerProvider.Get<IEventLocator>() as EventLocator; } }

        public string Name {
            get { return "EventConsumer"; }
        }

        public bool TimerEnabled {
            get { return true; }
        }

        public int TimerIntervalMilis {
            get { return 100; }
        }

        public void  OnTimer ()
        {
			// Nothing queued means an immediate return; otherwise the loop keeps dequeuing until
			// Dequeue yields null.
			if (events.Count == 0) {
				return;
			}
			Event evt;
			while ((evt = events.Dequeue()) != null) {
				ProcessEvent(evt);
			}
		}
		
        internal void Reset () {
            // Swaps in a new table, so no earlier mark remains for any server type.
            lastReceivedEventIDs = new SyncTable<byte, int>();
            this.OnReset();
        }

        protected virtual void OnReset() {
        }

        public void RegisterPlugins(ReadOnlyCollection<IPlugin> values) {
        }

		public int GetLastReceivedEventID (byte serverType)
		{
			return lastReceivedEventIDs[serverType];
		}
		
		void SetLastReceivedEventID (byte serverType, int value)
		{
            // Math.Max keeps the mark from moving backwards.
            lastReceivedEventIDs[serverType] = Math.Max(value, lastReceivedEventIDs[serverType]);
		}

        void ProcessEvent(Event evt) {
            if (evt == null) {
                Logger.WriteWarning("EventConsumerBase.ProcessEvent", "Null Event object!");
                return;
            }

            // Value1 and Value2 carry the event type and ID, as the 'v1:etype;v2:eid' prefix of
            // the debug text states.
            CustomLogEventData detailedLogEventData = new CustomLogEventData() { Value1 = evt.Type, Value2 = evt.EventID };
            if (Logger.IsDebugEnabled) {
                Logger.WriteDebug("EventConsumerBase.ProcessEvent", "v1:etype;v2:eid" + Environment.NewLine + "EventData: " + (evt.DataObject == null ? "null" : Serializer.ToString(evt.DataObject)), null, null, 0, detailedLogEventData);
            }
            // A failure in one event is logged with its serialized data and the Remote flag, and
            // draining continues with the next event.
            try {
                Locator.Perform(evt);
            } catch (Exception ex) {
                Logger.WriteError(ex, "EventConsumerBase.ProcessEvent", "Client error processing Event of type " + evt.Type + " received. (" + evt.EventID + ")" + Environment.NewLine + "EventData: " + (evt.DataObject == null ? "null" : Serializer.ToString(evt.DataObject)), null, LogOutputFlags.Remote, null);
            }
        }

        public void IncomingEvent(ReadOnlyCollection<Event> list, byte serverTypeID) {
			if (CollectionUtil.IsNullOrEmpty(list)) {
				return;
			}
			for (int i = 0; i < list.Count; i++) {
                if (list[i] != null) { //may happend if server is sending empty array data
                    // Example: mark 10, batch IDs 9, 11, 11, 12: the 9 and the second 11 are
                    // discarded, the first 11 and the 12 are queued, and the mark ends at 12.
                    // Order inside a batch matters, because a lower ID that follows a higher one
                    // is dropped.
                    if (list[i].EventID <= GetLastReceivedEventID(serverTypeID)) {
                        Logger.WriteDebug("EventConsumerBase.IncomingEvent", "Discarding event with ID " + list[i].EventID + " from serverType " +serverTypeID+". due to local lastReadEventID =" + GetLastReceivedEventID(serverTypeID));
						continue;
					}
					//Note: assume events from each server type is always increased
					SetLastReceivedEventID(serverTypeID, list[i].EventID);
					events.Enqueue(list[i]);
				}
			}
		}
    }
}
