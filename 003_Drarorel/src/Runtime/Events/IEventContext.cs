/*
 * Internal contract that parses a payload from a Parser and performs an Event.
 */
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Events
{
    internal interface IEventContext
    {
        object Parse(Parser parser);
        void Perform(Event e);
    }
}
