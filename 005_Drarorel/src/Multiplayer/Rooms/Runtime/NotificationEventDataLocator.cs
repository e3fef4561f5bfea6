/*
 * Registry for notification payloads, built the same way as the room event locator: type numbers
 * map to contexts in a SyncTable. Parse uses the registered reader, or reads unknown data under
 * "data". Perform routes an event by its Identifier to its context, or to a single default
 * handler.
 */
using System;
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Multiplayer.Runtime.Events.Notifications;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Runtime.Models;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Runtime
{
    public class NotificationEventDataLocator : INotificationEventDataLocator, IContainer
    {
        private readonly SyncTable<short, INotificationEventDataContext> events;
        private Action<DateTime, ISerializable, short> defaultPerformHandler;

        public NotificationEventDataLocator()
        {
            events = new SyncTable<short, INotificationEventDataContext>();
        }

        public void Register<T>(short typeID, Action<NotificationEventState, T> performHandler = null)
            where T : class, ISerializable, new()
        {
            events.Add(typeID, new NotificationEventDataContext<T>(parser => parser.Read<T>("data"), performHandler));
        }

        internal void Register<T>(Enum type, Action<NotificationEventState, T> performHandler = null)
            where T : class, IEventData, new()
        {
            // Convert.ToInt16 throws OverflowException when the enum value does not fit in a
            // short.
            events.Add(Convert.ToInt16(type), new NotificationEventDataContext<T>(
                parser => parser.Read<T>("data"), 
                performHandler));
        }

        internal void RegisterUnregisteredPerformHandler(Action<DateTime, ISerializable, short> performHandler)
        {
            // Only one default handler is kept; a later call replaces the earlier one.
            defaultPerformHandler = performHandler;
        }

        public bool Contains(short typeID)
        {
            return events.ContainsKey(typeID);
        }

        public object Parse(short typeID, Parser parser)
        {
            INotificationEventDataContext context;
            return events.TryGetValue(typeID, out context) 
                ? context.Parse(parser) 
                : parser.ReadUnknown("data");
        }

        public void Perform(NotificationEventData e)
        {
            INotificationEventDataContext context;
            if (events.TryGetValue(e.Identifier, out context))
            {
                context.Perform(e);
                return;
            }

            // An unregistered identifier with no default handler ends in ArgumentNullException.
            if (defaultPerformHandler == null)
            {
                throw new ArgumentNullException("defaultPerformHandler");
            }

            // The default handler receives the time, the raw payload and the identifier, not a
            // NotificationEventState.
            defaultPerformHandler(e.Time, e.Data, e.Identifier);
        }

        /// <summary>
        /// Empties the registry; the default handler stays.
        /// </summary>
        internal void Clear()
        {
            events.Clear();
        }
    }
}
