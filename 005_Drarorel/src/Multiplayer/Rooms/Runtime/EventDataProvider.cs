/*
 * Static front over the event-data locator. The static constructor resolves the locator once from
 * ContainerProvider, and every call forwards to it, including the Parse call that
 * RoomMessage.Deserialize makes.
 */
using System;
using Drarorel.Runtime;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Runtime
{
    internal static class EventDataProvider
    {
        private static readonly IEventDataLocator locator;
        static EventDataProvider()
        {
            // Runs on first use of the class; the readonly field cannot be replaced afterwards.
            locator = ContainerProvider.Get<IEventDataLocator>(true);
        }

        public static void Register<T>(short typeID, Action<DateTime, Identifier, T> performHandler = null)
            where T : class, ISerializable, new()
        {
            locator.Register(typeID, performHandler);
        }

        public static bool Contains(short typeID)
        {
            return locator.Contains(typeID);
        }

        public static object Parse(short typeID, Parser parser)
        {
            return locator.Parse(typeID, parser);
        }
    }
}
