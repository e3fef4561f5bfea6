/*
 * Pairs a payload parser with a typed handler for one kind of notification. Perform casts the
 * message's payload to T, so a non-null payload of another type throws InvalidCastException, while
 * a null payload reaches the handler as null.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Runtime.Notifications.Messages;

namespace Drarorel.Runtime.Notifications
{
	internal interface INotificationContext
	{
		object Parse(Parser parser);
		void Perform(NotificationMessage e);
	}
	
	
	internal sealed class NotificationContext<T> : INotificationContext where T : class, INotificationMessagePayload
	{
	    private readonly Func<Parser, object> parserHandler;
	    private readonly Action<NotificationMessage, T> performHandler;
	
		public NotificationContext(Func<Parser, object> parserHandler, Action<NotificationMessage, T> performHandler)
		{
		    this.parserHandler = parserHandler;
		    this.performHandler = performHandler;
		}
		
		public object Parse(Parser parser)
		{
			return this.parserHandler(parser);
		}

		public void Perform(NotificationMessage e)
		{
			this.performHandler(e, (T)e.payload);
		}
	}
}
