/*
 * Pairs a payload parser with a handler for one payload type T. NotificationLocator builds one of
 * these per registration, calling Parse while a message is deserialized and Perform when the
 * message is dispatched.
 */
using System;
using Drarorel.Runtime.Notifications.Messages;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Notifications {
    sealed class NotificationContext<T> : INotificationContext where T : class, INotificationMessagePayload {
        private readonly Func<Parser, object> parserHandler;
        private readonly Action<NotificationMessage, T> performHandler;

        public NotificationContext(Func<Parser, object> parserHandler, Action<NotificationMessage, T> performHandler) {
            this.parserHandler = parserHandler;
            this.performHandler = performHandler;
        }

        public object Parse(Parser parser) {
            return this.parserHandler(parser);
        }

        public void Perform(NotificationMessage e) {
            // The cast lets a null payload through but throws InvalidCastException for a payload
            // of another type.
            this.performHandler(e, (T)e.payload);
        }
    }
}
