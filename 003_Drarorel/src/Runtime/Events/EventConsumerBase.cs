/*
 * Buffers incoming server events and runs them later on the context timer. IncomingEvent, reached
 * from the TCP receive path, records the highest event ID in the static lastReadEventID and queues
 * each non-null event. OnTimer, every 500 ms, drains the queue and hands each event to the
 * EventLocator, logging failures instead of rethrowing. lastReadEventID is shared by all instances
 * and is read by the socket client when it answers a ping.
 */
using System.Collections.Generic;

using Drarorel.Context;
using Drarorel.Serialization;
using Drarorel.Diagnostics;
using Drarorel.Utilities;
using System;
using System.Collections.Concurrent;

namespace Drarorel.Runtime.Events
{
	public abstract class EventConsumerBase : Drarorel.Framework.Core.Runtime.Events.IEventConsumer, IContext
	{
        /// <summary>
        /// Static, so every instance and every server type share one value; GetLastReceivedEventID
        /// ignores its serverType argument.
        /// </summary>
        public static int lastReadEventID = 0;

		private readonly ConcurrentQueue<Principal.Event> events;
		
		public EventConsumerBase()
		{
			events = new ConcurrentQueue<Principal.Event>();
        }

        internal EventLocator Locator
        {
            get { return (ContainerProvider.Get<IEventLocator>(true) as EventLocator); }
        }

		#region IContext
		
		public string Name
		{
			get { return "EventConsumer"; }
		}

		public bool TimerEnabled
		{
			get { return true; }
		}

		public int TimerIntervalMilis
		{
			get { return 500; }
        }

        public void OnTimer()
        {
            // An empty queue returns early. Otherwise the loop runs until Dequeue yields null, so
            // events queued during the drain are handled in the same tick.
            if (events.Count == 0)
                return;

            Principal.Event evt;
            while ((evt = events.Dequeue()) != null)
            {
                ProcessEvent(evt);
            }
        }
		
		#endregion
		
		#region Internal
		
		/// <summary>
		/// Clears the shared event ID before calling the subclass hook; events already queued are
		/// left in place.
		/// </summary>
		internal void Reset()
        {
            lastReadEventID = 0;
            this.OnReset();
		}

		protected virtual void OnReset()
		{
		}
		#endregion

		/// <summary>
		/// Exceptions from the locator are logged with the event type and data and then swallowed,
		/// so one failing event does not stop the rest of the drain.
		/// </summary>
		private void ProcessEvent(Principal.Event evt)
		{
			if (evt == null)
			{
				Logger.WriteWarning("GameContextBase.ProcessEvent", "Null Event object!");
				return;
			}
			Logger.WriteTrace("GameContextBase.ProcessEvent",
			                  "Event of type " + evt.Type + " received. " + Environment.NewLine
			                 +"EventData: "+(evt.DataObject != null ? Serializer.ToString(evt.DataObject) : "null"), null, null,
			                  LogOutputFlags.Internal);
			
			try
			{
                Locator.Perform(evt);
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex, "GameContextBase.ProcessEvent",
				                 "Client error processing Event of type " + evt.Type + " received. " + Environment.NewLine
				                 +"EventData: "+(evt.DataObject != null ? Serializer.ToString(evt.DataObject) : "null"), null,
				                  LogOutputFlags.Internal);
			}
        }

		public int GetLastReceivedEventID(byte serverType) { return lastReadEventID; }

		public void RegisterPlugins(Drarorel.Collections.ReadOnlyCollection<Drarorel.Plugins.IPlugin> values) { }

		public void IncomingEvent(Drarorel.Collections.ReadOnlyCollection<Principal.Event> list, byte serverTypeID) { IncomingEvent(list); }

		/// <summary>
		/// Null or empty lists are ignored, null entries are skipped, and lastReadEventID only
		/// moves upward. Example: with it at 7, a batch with IDs 5, 9, 3 leaves it at 9.
		/// </summary>
		internal void IncomingEvent(List<Principal.Event> list)
		{
			if (CollectionUtil.IsNullOrEmpty(list))
			{
				return;
			}
			
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null)
				{
                    lastReadEventID = Math.Max(list[i].EventID, lastReadEventID);
					events.Enqueue(list[i]);
				}
			}
		}
	}
}
