/*
 * Pairs one payload type with a parse function and an optional handler for room messages of that
 * type.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Runtime
{
    internal sealed class EventDataContext<T> : IEventDataContext where T : class, ISerializable
    {
        private readonly Func<Parser, object> parserHandler;
        private readonly Action<DateTime, Identifier, T> performHandler;

        public EventDataContext(Func<Parser, object> parserHandler, Action<DateTime, Identifier, T> performHandler)
        {
            this.parserHandler = parserHandler;
            this.performHandler = performHandler;
        }

        public object Parse(Parser parser)
        {
            return parserHandler(parser);
        }

        public void Perform(RoomMessage e)
        {
            // Does nothing when no handler was registered. Otherwise the payload is cast to T,
            // which throws if it holds another type.
            performHandler?.Invoke(e.CreateTime, e.RoomID, (T)e.Data);
        }
    }
}
