/*
 * Container that checks whether a short event type ID is known, and parses or performs an Event.
 */
using Drarorel.Principal;
using Drarorel.Runtime.Model;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Events
{
    public interface IEventLocator : IContainer
    {
        bool Contains(short typeID);
        object Parse(Event e, Parser parser);
        void Perform(Event e);
    }
}
