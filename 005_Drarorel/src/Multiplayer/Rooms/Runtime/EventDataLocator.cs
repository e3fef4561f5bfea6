/*
 * Registry that maps room message type numbers to contexts that parse and handle their payloads,
 * kept in a SyncTable. Parse uses the registered reader for a type, or reads the payload as
 * unknown data under "data". Perform routes a message to its context, or to a single default
 * handler. Both look up the same table, so the entry that parsed a type's payload is also the one
 * that handles it.
 */
using System;
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Runtime.Models;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Runtime
{
    public class EventDataLocator : IEventDataLocator, IContainer
    {
        private readonly SyncTable<short, IEventDataContext> events;
        private Action<DateTime, ISerializable, short> defaultPerformHandler;

        public EventDataLocator()
        {
            events = new SyncTable<short, IEventDataContext>();
        }

        public void Register<T>(short typeID, Action<DateTime, Identifier, T> performHandler = null)
            where T : class, ISerializable, new()
        {
            events.Add(typeID, new EventDataContext<T>(parser => parser.Read<T>("data"), performHandler));
        }

        internal void Register<T>(Enum type, Action<DateTime, Identifier, T> performHandler = null)
            where T : class, IEventData, new()
        {
            // The enum is converted with Convert.ToInt16, which throws OverflowException for a
            // value outside the short range.
            events.Add(Convert.ToInt16(type), new EventDataContext<T>(parser => parser.Read<T>("data"), performHandler));
        }

        /// <summary>
        /// Only one default handler is kept; a later call replaces the earlier one.
        /// </summary>
        internal void RegisterUnregisteredPerformHandler(Action<DateTime, ISerializable, short> performHandler)
        {
            defaultPerformHandler = performHandler;
        }

        public bool Contains(short typeID)
        {
            return events.ContainsKey(typeID);
        }

        public object Parse(short typeID, Parser parser)
        {
            IEventDataContext context;
            return events.TryGetValue(typeID, out context) 
                ? context.Parse(parser) 
                : parser.ReadUnknown("data");
        }

        public void Perform(RoomMessage e)
        {
            IEventDataContext context;
            if (events.TryGetValue(e.Type, out context))
            {
                context.Perform(e);
                return;
            }

            // Messages of unregistered types need a default handler; without one, this throws
            // ArgumentNullException.
            if(defaultPerformHandler == null)
            {
                throw new ArgumentNullException("defaultPerformHandler");
            }

            defaultPerformHandler(e.CreateTime, e.Data, e.Type);
        }

        /// <summary>
        /// Removes every registered type but leaves the default handler in place.
        /// </summary>
        internal void Clear()
        {
            events.Clear();
        }
    }
}
