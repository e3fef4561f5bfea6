/*
 * Pairs one notification payload type with a parse function and an optional handler.
 */
using System;
using Drarorel.Multiplayer.Runtime.Events.Notifications;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Runtime
{
    internal sealed class NotificationEventDataContext<T> : INotificationEventDataContext 
        where T : class, ISerializable
    {
        private readonly Func<Parser, object> parserHandler;
        private readonly Action<NotificationEventState, T> performHandler;

        public NotificationEventDataContext(Func<Parser, object> parserHandler, Action<NotificationEventState, T> performHandler)
        {
            this.parserHandler = parserHandler;
            this.performHandler = performHandler;
        }

        public object Parse(Parser parser)
        {
            return parserHandler(parser);
        }

        public void Perform(NotificationEventData e)
        {
            // Builds a NotificationEventState from the event's identifier, time, token and online
            // flag, then casts the payload to T, which throws if it holds another type. With no
            // handler, nothing runs.
            performHandler?.Invoke(new NotificationEventState(e.Identifier, e.Time, e.EventToken, e.UserOnline), (T)e.Data);
        }
    }
}
