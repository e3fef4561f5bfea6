/*
 * Routes notifications to handlers registered by kind. Triggered notifications are keyed by action
 * ID, each with its own payload type and parser. Scheduled and local notifications have one
 * handler each, and RegisterUnknown sets the fallback handler. Parse runs while a message is
 * deserialized, and Perform runs when the message is handled.
 */
using System;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Runtime.Model;
using Drarorel.Runtime.Notifications.Messages;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications
{
	public class NotificationLocator : IContainer, INotificationLocator
	{
		private readonly SyncTable<int, INotificationContext> triggeredNotifications;
		private INotificationContext scheduledNotificationContext;
		private INotificationContext localNotificationContext;
		private Action<NotificationMessage> defaultPerformHandler;


		public NotificationLocator()
		{
			this.triggeredNotifications = new SyncTable<int, INotificationContext>();
		}

		/// <summary>
		/// Without a handler, the stored lambda forwards to defaultPerformHandler as it stands when
		/// the message is handled, so RegisterUnknown may be called after this.
		/// </summary>
		internal void RegisterTriggered<T>(int actionID, Action<NotificationMessage, T> performHandler = null)
			where T : class, INotificationMessagePayload, new()
		{
		    Func<Parser, object> parserHandler = ReadPayload<T>;
		    Action<NotificationMessage, T> handler = performHandler ?? ((message, payload) =>
		    {
		        if (this.defaultPerformHandler != null)
		        {
		            this.defaultPerformHandler(message);
		        }
		    });
		    this.triggeredNotifications.Add(actionID, new NotificationContext<T>(parserHandler, handler));
       }
   		
		internal void RegisterScheduled(Action<NotificationMessage, NotificationMessagePayload> performHandler)
		{
			// The parser is null here; Parse only consults triggered entries, so it is never
			// called on this context or the local one.
			this.scheduledNotificationContext = new NotificationContext<NotificationMessagePayload>(null, performHandler);
		}

		internal void RegisterLocal(Action<NotificationMessage, NotificationMessagePayload> performHandler)
		{
			this.localNotificationContext = new NotificationContext<NotificationMessagePayload>(null, performHandler);
		}

		internal void RegisterUnknown(Action<NotificationMessage> performHandler)
		{
			this.defaultPerformHandler = performHandler;
		}
		
		#region INotificationLocator
		
		public object Parse(NotificationMessage e, Parser parser)
		{
			INotificationContext context;
			// An action ID with no registration still has its payload consumed, read as an unknown
			// value.
			return !this.triggeredNotifications.TryGetValue(e.ActionID, out context) ?
				parser.ReadUnknown("payload") :
				context.Parse(parser);
		}
		
		/// <summary>
		/// Only a Triggered message with a registered action ID stops after its own handler.
		/// Scheduled and Local messages run their handler, if one is set, and then also reach the
		/// default handler, as do unregistered action IDs and other types. With no default handler
		/// this throws ArgumentNullException.
		/// </summary>
		public void Perform(NotificationMessage e)
		{
			switch (e.Type)
			{
				case NotificationMessageType.Triggered:
					INotificationContext notificationContext;
				    if (this.triggeredNotifications.TryGetValue(e.ActionID, out notificationContext))
					{
						notificationContext.Perform(e);
						return;
					}
					break;
				case NotificationMessageType.Scheduled:
					if (this.scheduledNotificationContext != null)
					{
						this.scheduledNotificationContext.Perform(e);
					}
					break;
				case NotificationMessageType.Local:
					if (this.localNotificationContext != null)
					{
						this.localNotificationContext.Perform(e);
					}
					break;
			}
			
			if (this.defaultPerformHandler == null)
			{
				throw new ArgumentNullException("defaultPerformHandler");
			}
			
			this.defaultPerformHandler(e);
		}

		#endregion

		/// <summary>
		/// Reads the "payload" field as T; the constraint requires T to have a parameterless
		/// constructor.
		/// </summary>
		static object ReadPayload<T>(Parser parser)
			where T : class, INotificationMessagePayload, new()
	    {
            return parser.Read<T>("payload");
		}
	}
}
