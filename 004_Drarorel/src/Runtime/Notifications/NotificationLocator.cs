/*
 * Routes notification messages to handlers. Triggered messages are matched by ActionID to per-ID
 * contexts, which also own payload parsing. Scheduled and local messages each go to one optional
 * context, and a default handler set by RegisterUnknown covers the rest. Parse runs during message
 * deserialization, and Perform runs when the message is acted on.
 */
using System;
using Drarorel.Collections;
using Drarorel.Content;
using Drarorel.Diagnostics;
using Drarorel.Principal;
using Drarorel.Runtime.Notifications.Messages;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Notifications {
    public class NotificationLocator : INotificationLocator {
        private readonly SyncTable<int, INotificationContext> triggeredNotifications;
        private INotificationContext scheduledNotificationContext;
        private INotificationContext localNotificationContext;
        private Action<NotificationMessage> defaultPerformHandler;

        public NotificationLocator() {
            this.triggeredNotifications = new SyncTable<int, INotificationContext>();
        }

        internal void RegisterTriggered<T>(int actionID, Action<NotificationMessage, T> performHandler = null) where T : class, INotificationMessagePayload, new() {
            // The fallback handler captures this and reads defaultPerformHandler only when it
            // runs, so RegisterUnknown may be called before or after this registration.
            this.triggeredNotifications.Add(actionID, new NotificationContext<T>((parser) => {
                    return parser.Read<T>("payload");
                }, performHandler ?? ((message, payload) => {
                    if (this.defaultPerformHandler != null) {
                        this.defaultPerformHandler(message);
                    }
                })));
        }

        internal void RegisterScheduled(Action<NotificationMessage, NotificationMessagePayload> performHandler) {
            this.scheduledNotificationContext = new NotificationContext<NotificationMessagePayload>(null, performHandler);
        }

        internal void RegisterLocal(Action<NotificationMessage, NotificationMessagePayload> performHandler) {
            this.localNotificationContext = new NotificationContext<NotificationMessagePayload>(null, performHandler);
        }

        internal void RegisterUnknown(Action<NotificationMessage> performHandler) {
            this.defaultPerformHandler = performHandler;
        }

        public object Parse(NotificationMessage e, Parser parser) {
            INotificationContext context;

            // Lookup uses ActionID alone, whatever the message Type; IDs with no registration read
            // the payload key as an unknown value.
            return this.triggeredNotifications.TryGetValue(e.ActionID, out context)
                ? context.Parse(parser)
                : parser.ReadUnknown("payload");
        }

        public void Perform(NotificationMessage e) {
            switch (e.Type) {
                case NotificationMessageType.Triggered:
                    INotificationContext context;
                    // A matching triggered context ends dispatch here; an unmatched ActionID falls
                    // through to the default handler.
                    if (this.triggeredNotifications.TryGetValue(e.ActionID, out  context)) {
                        context.Perform(e);
                        return;
                    }
                    break;
                case NotificationMessageType.Scheduled:
                    // After a scheduled or local context runs, control still reaches the default
                    // handler below, because the case ends in break rather than return.
                    if (this.scheduledNotificationContext != null) {
                        this.scheduledNotificationContext.Perform(e);
                    }
                    break;
                case NotificationMessageType.Local:
                    if (this.localNotificationContext != null) {
                        this.localNotificationContext.Perform(e);
                    }
                    break;
            }

            // Every path that reaches here needs a default handler; without one,
            // ArgumentNullException is thrown, even after a scheduled or local handler has already
            // run.
            if (this.defaultPerformHandler == null) {
                throw new ArgumentNullException("defaultPerformHandler");
            }

            this.defaultPerformHandler(e);
        }
    }
}
