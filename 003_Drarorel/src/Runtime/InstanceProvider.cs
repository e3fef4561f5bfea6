/*
 * Static front over the instance locator registered in ContainerProvider, or over a new private
 * InstanceLocator when none is registered at first use. Get resolves through that locator, TryGet
 * uses its TryResolve, and Release and Remove hand objects back to it.
 */
namespace Drarorel.Runtime
{
	using System;
	using Drarorel.Collections;
	using Drarorel.Diagnostics;
	using Drarorel.Runtime.Model;

	public static class InstanceProvider
	{
		private static readonly Object syncRoot = new Object();
		private static readonly ILocator locator;

		static InstanceProvider()
		{
			locator = ContainerProvider.Get<IInstanceLocator>(false) ?? new InstanceLocator();
		}

		internal static Collection<UnknownItem> GetState()
		{
			var internalLocator = locator as InstanceLocator;
			return internalLocator.GetState();
		}

		internal static void Clear()
		{
		}

		public static Object Get(Type type)
		{
			return locator.Get(type);
		}

		public static T Get<T>()
			where T : class
		{
			return locator.Get<T>();
		}

		/// <summary>
		/// Asks the locator twice and logs each null result; as a last resort Activator builds T
		/// directly, outside the locator, so that object is neither counted nor pooled.
		/// </summary>
		public static T GetSafe<T>()
			where T : class, new()
		{
			var instance = locator.Get<T>();
			if (instance == null)
			{
				Logger.WriteError("InstanceProvider.GetSafe", "Getting instance of type " + typeof(T).FullName + " resulted in null value! Repeating get..");
				instance = locator.Get<T>();
				if (instance == null)
				{
					Logger.WriteError("InstanceProvider.GetSafe", "Repeated get of instance of type " + typeof(T).FullName + " resulted in null value!!! defaulting..");
					instance = Activator.CreateInstance<T>();
				}
			}
			return instance;
		}

		public static T GetSynchronized<T>()
			where T : class
		{
			lock (syncRoot)
			{
				return locator.Get<T>();
			}
		}

		public static T TryGet<T>()
			where T : class
		{
			return locator.TryResolve<T>();
		}

		public static T Get<I, T>()
			where I : class
			where T : class, I
		{
			return locator.Get<I>() as T;
		}

		public static void Release<T>(T instance)
			where T : class
		{
			locator.Release(instance);
		}

		public static void Remove<T>(T instance)
			where T : class
		{
			locator.Remove(instance);
		}
	}
}
