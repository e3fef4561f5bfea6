/*
 * Static front over the notification locator. The static constructor resolves the locator once
 * from ContainerProvider, and Register, Contains and Parse each forward to it.
 */
using System;
using Drarorel.Multiplayer.Runtime.Events.Notifications;
using Drarorel.Runtime;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Runtime
{
    internal static class NotificationEventDataProvider
    {
        private static readonly INotificationEventDataLocator locator;

        static NotificationEventDataProvider()
        {
            // Runs before the first use of the class; the readonly locator cannot be replaced
            // afterwards.
            locator = ContainerProvider.Get<INotificationEventDataLocator>(true);
        }

        public static void Register<T>(short typeID, Action<NotificationEventState, T> performHandler = null)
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
