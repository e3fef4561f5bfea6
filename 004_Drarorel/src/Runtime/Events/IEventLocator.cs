/*
 * A locator checks whether it knows an event's short type ID, parses the event with a Parser and
 * performs it; the internal IEventContext has the same pair.
 */
using Drarorel.Runtime.Models;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Events {
    public interface IEventLocator : IContainer {
        bool Contains(short typeID);

        object Parse(Event e, Parser parser);
        void Perform(Event e);
    }

    interface IEventContext {
        object Parse(Parser parser);
        void Perform(Event e);
    }
}
