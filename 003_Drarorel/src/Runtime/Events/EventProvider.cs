/*
 * Static pass-through to the IEventLocator held by ContainerProvider, which must be registered
 * before first use or the type initializer fails with TypeInitializationException.
 */
namespace Drarorel.Runtime.Events
{
	using System;
	using Drarorel.Principal;
	using Drarorel.Serialization;

	internal static class EventProvider
	{
		private static readonly IEventLocator locator;

		static EventProvider()
		{
			locator = ContainerProvider.Get<IEventLocator>();
		}
		
		public static Boolean Contains(Int16 typeID)
		{
			return locator.Contains(typeID);
		}

		public static Object Parse(Event e, Parser parser)
		{
			return locator.Parse(e, parser);
		}
	}
}
