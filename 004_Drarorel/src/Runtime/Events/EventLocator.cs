/*
 * Maps short event type IDs to typed contexts that parse an event's "data" field into a registered
 * class and pass it to a handler. Parse and Perform both look up the event's type: registered IDs
 * go through their context, while unregistered ones are read as unknown data and sent to one
 * default handler. Registration is reached through ApplicationContext.
 */
namespace Drarorel.Runtime.Events
{
    using System;

    using Drarorel.Collections;
    using Drarorel.Principal;
    using Drarorel.Serialization;

    internal sealed class EventContext<T> : IEventContext
        where T : class, Principal.IEventData
    {
        private readonly Func<Parser, object> parserHandler;
        private readonly Action<DateTime, T> performHandler;

        public EventContext(Func<Parser, object> parserHandler, Action<DateTime, T> performHandler)
        {
            this.parserHandler = parserHandler;
            this.performHandler = performHandler;
        }

        public object Parse(Parser parser)
        { return parserHandler.Invoke(parser); }

        /// <summary>
        /// The event data is cast to T, and the handler is called when one was registered.
        /// </summary>
        public void Perform(Event e)
        { if (performHandler != null) performHandler.Invoke(e.Time, (T)e.Data); }
    }

    public class EventLocator : IEventLocator
    {
        private readonly SyncTable<short, IEventContext> events;
        /// <summary>
        /// Receives the time, raw data and type ID for events that have no registration.
        /// </summary>
        private Action<DateTime, Unknown, short> defaultPerformHandler;

        public EventLocator()
        { events = new SyncTable<short, IEventContext>(); }

        internal void Register<T>(short typeID, Action<DateTime, T> performHandler = null)
            where T : class, Principal.IEventData, new()
        { events.Add(typeID, new EventContext<T>(delegate(Parser parser) { return parser.Read<T>("data"); }, performHandler)); }

        internal void RegisterEventUnregisteredPerformHandler(Action<DateTime, Unknown, short> performHandler)
        { defaultPerformHandler = performHandler; }

        public bool Contains(short typeID)
        { return events.ContainsKey(typeID); }

        public object Parse(Event e, Parser parser)
        {
            IEventContext eventContext;
            // Unregistered types still consume the "data" field, read as unknown content.
            return events.TryGetValue(e.Type, out eventContext) ? eventContext.Parse(parser) : parser.ReadUnknown("data");
        }

        public void Perform(Event e)
        {
            IEventContext eventContext;

            if (events.TryGetValue(e.Type, out eventContext))
                eventContext.Perform(e);
            else
            {
                // With no default handler set, an unregistered event throws ArgumentNullException
                // rather than being dropped.
                if (defaultPerformHandler == null)
                    throw new ArgumentNullException("defaultPerformHandler");

                defaultPerformHandler.Invoke(e.Time, e.DataUnknown, e.Type);
            }
        }
    }
}
