/*
 * Maps Int16 event type IDs to EventContext entries. Parse reads the "data" field as the
 * registered type, or as an Unknown value when the ID has no registration. Perform dispatches to
 * the registered handler, otherwise to the single fallback handler with the raw data and the type
 * ID.
 */
namespace Drarorel.Runtime.Events
{
	using System;
	using Drarorel.Collections;
	using Drarorel.Principal;
	using Drarorel.Runtime.Model;
	using Drarorel.Serialization;

	public class EventLocator : IEventLocator, IContainer
	{
		private readonly SyncTable<Int16, IEventContext> events;
		private Action<DateTime, Unknown, Int16> defaultPerformHandler;

		public EventLocator()
		{
			this.events = new SyncTable<Int16, IEventContext>();
		}

		internal void Register<T>(Int16 typeID, Action<DateTime, T> performHandler = null)
			where T : class, IEventData, new()
		{
			this.events.Add(typeID, new EventContext<T>(parser => parser.Read<T>("data"), performHandler));
		}

		internal void RegisterEventUnregisteredPerformHandler(Action<DateTime, Unknown, Int16> performHandler)
		{
			this.defaultPerformHandler = performHandler;
		}

		public Boolean Contains(Int16 typeID)
		{
			return this.events.ContainsKey(typeID);
		}

		public Object Parse(Event e, Parser parser)
		{
			IEventContext context;
			if (this.events.TryGetValue(e.Type, out context))
				return context.Parse(parser);

			return parser.ReadUnknown("data");
		}

		public void Perform(Event e)
		{
			IEventContext context;
			if (this.events.TryGetValue(e.Type, out context))
			{
				context.Perform(e);
				return;
			}

			// Unregistered types need the fallback set through
			// RegisterEventUnregisteredPerformHandler; without one, Perform throws
			// ArgumentNullException.
			if (this.defaultPerformHandler == null)
				throw new ArgumentNullException("defaultPerformHandler");

			this.defaultPerformHandler.Invoke(e.Time, e.DataUnknown, e.Type);
		}
	}
}
