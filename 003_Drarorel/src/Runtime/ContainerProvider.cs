/*
 * Process-wide registry of containers keyed by the type argument used at registration, so an
 * object registered through Register<IInstanceLocator> is found only through
 * Get<IInstanceLocator>, not through its concrete type.
 */
namespace Drarorel.Runtime
{
	using System;

	using Drarorel.Collections;
	using Drarorel.Runtime.Model;

	public static class ContainerProvider
	{
		private static readonly SyncTable<Type, IContainer> containers;

		static ContainerProvider()
		{
			containers = new SyncTable<Type, IContainer>();
		}

		public static void Register<T>(T instance)
			where T : class, IContainer
		{
			containers.Add(typeof(T), instance);
		}

		public static T Get<T>(bool throwMode = true)
			where T : class, IContainer
		{
			IContainer container;
			if (containers.TryGetValue(typeof(T), out container))
				return container as T;

			if (throwMode)
				throw new ApplicationException(String.Format("Unresolvable type of '{0}'!", typeof(T).FullName));

			return null;
		}
	}
}
