/*
 * Binds one registered event type to a parse delegate and an optional typed handler: EventLocator
 * calls Parse to read the payload from a Parser, and Perform to pass the parsed data, with the
 * event time, to the handler.
 */
namespace Drarorel.Runtime.Events
{
	using System;
	using Drarorel.Principal;
	using Drarorel.Serialization;

	internal sealed class EventContext<T> : IEventContext
		where T : class, IEventData
	{
		private readonly Func<Parser, Object> parserHandler;
		private readonly Action<DateTime, T> performHandler;

		public EventContext(Func<Parser, Object> parserHandler, Action<DateTime, T> performHandler)
		{
			this.parserHandler = parserHandler;
			this.performHandler = performHandler;
		}

		public Object Parse(Parser parser)
		{
			return this.parserHandler.Invoke(parser);
		}

		public void Perform(Event e)
		{
			// The handler is invoked when one was registered.
			if (this.performHandler != null)
				this.performHandler.Invoke(e.Time, (T)(Object)e.Data);
		}
	}
}
