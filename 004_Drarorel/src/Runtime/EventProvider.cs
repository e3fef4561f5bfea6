/*
 * Internal static entry point that checks for and parses event data through the event locator.
 */
namespace Drarorel.Runtime
{
    using Drarorel.Principal;
    using Drarorel.Runtime.Events;
    using Drarorel.Serialization;

    internal static class EventProvider
    {
        private static readonly IEventLocator locator;

        static EventProvider()
        { locator = ContainerProvider.Get<IEventLocator>() ?? ContainerProvider.Register<IEventLocator>(new EventLocator()); }

        public static bool Contains(short typeID)
        { return locator.Contains(typeID); }

        public static object Parse(Event e, Parser parser)
        { return locator.Parse(e, parser); }
    }
}
