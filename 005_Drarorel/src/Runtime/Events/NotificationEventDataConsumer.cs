/*
 * Buffers notification event data from any caller in a concurrent queue. On a 100 ms context
 * timer, it drains the queue and hands each item to the locator through the main-thread
 * dispatcher. IncomingEvent is the producer side; OnTimer and then ProcessEvent are the consumer
 * side.
 */
using System;
using System.Collections.Concurrent;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Core;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Rooms.Runtime;
using Drarorel.Multiplayer.Users.Events;

namespace Drarorel.Runtime.Events
{
	/// <summary>
	/// Queues incoming notification event data and hands it to the
	/// <see cref="NotificationEventDataLocator"/> on the main thread.
	/// </summary>
	sealed class NotificationEventDataConsumer : Drarorel.Context.IContext
	{
		internal string openedNotificationEventToken;
		
		private ConcurrentQueue<NotificationEventData> events;
		private NotificationEventDataLocator locator;



		internal NotificationEventDataConsumer(NotificationEventDataLocator locator)
		{
			this.locator = locator;
			events = new ConcurrentQueue<NotificationEventData>();
		}

		internal NotificationEventDataLocator Locator
		{
			get
			{
				return locator;
			}
		}



		#region IContext members

		public string Name
		{
			get
			{
				return "EventDataConsumer";
			}
		}
		
		public bool TimerEnabled
		{
			get
			{
				return true;
			}
		}

		public int TimerIntervalMilis
		{
			get
			{
				return 100;
			}
		}

		public void OnTimer()
		{
			if (events.Count == 0)
			{
				return;
			}

			NotificationEventData nextEvent;

			// The loop keeps taking items until Dequeue yields null, so one tick handles
			// everything queued by then, plus any item added while it runs.
			while ((nextEvent = events.Dequeue()) != null)
			{
				ProcessEvent(nextEvent);
			}
		}

		private void ProcessEvent(NotificationEventData evt)
		{
			if (evt == null)
			{
				Logger.WriteWarning("NotificationEventDataConsumer.ProcessEvent", "Null NotificationEventData object!");
				return;
			}

			if (Logger.IsDebugEnabled)
			{
				Logger.WriteDebug("NotificationEventDataConsumer.ProcessEvent", (
					"NotificationEventData of type " + evt.Type +
					" received. " +
					Environment.NewLine +
					"NotificationEventData: " + (evt.Data == null ? "null" : evt.Data.ToString())
				));
			}

			// A failure to dispatch is logged with the event type and data instead of being thrown
			// out of the timer.
			try
			{
				((ApplicationMain)ApplicationManager.Get<ApplicationFrameworkCore>()).Dispatcher.MainThreadExecute(delegate {
					
					locator.Perform(evt);

				});
			}
			catch (Exception ex)
			{
				Logger.WriteError(ex, "NotificationEventDataConsumer.ProcessEvent", "Client error processing NotificationEventData of type " + evt.Type +
					" received. " +
					Environment.NewLine +
					"NotificationEventData: " + (evt.Data == null ? "null" : evt.Data.ToString())
				);
			}
		}
		#endregion

		internal void IncomingEvent(DateTime time, NotificationEventData message)
		{
			// The time argument is not stored; only the message is queued.
			events.Enqueue(message);
		}
	}
}
