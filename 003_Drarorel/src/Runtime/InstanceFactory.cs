/*
 * Creates objects by reflection through a type's parameterless constructor, public or non-public.
 * Abstract and interface types are rejected up front with ArgumentException. Any failure inside
 * the try, including a missing empty constructor or a call that passes arguments, is rethrown
 * through ExceptionUtil.Create with the type name attached as a TYPE item.
 */
namespace Drarorel.Runtime
{
	using System;
	using System.Collections.Concurrent;
	using System.Reflection;

	using Drarorel.Utilities;

	public static class InstanceFactory
	{
		private static readonly ConcurrentDictionary<Type, Func<Object>> typeConstructors;
		private static readonly ConcurrentDictionary<Type, Func<Object[], Object>> typeParameterConstructors;

		static InstanceFactory()
		{
			typeConstructors = new ConcurrentDictionary<Type, Func<Object>>();
			typeParameterConstructors = new ConcurrentDictionary<Type, Func<Object[], Object>>();
		}

		public static T Create<T>(params Object[] args)
		{
			return (T)Create(typeof(T), args);
		}

		public static Object Create(Type type, params Object[] args)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			if (type.IsAbstract || type.IsInterface)
				throw new ArgumentException(String.Format("Cannot create instance of abstract or interface '{0}' type!", type.FullName), "type");

			try
			{
				// Only the no-argument path builds an object; any args that CollectionUtil reports
				// as non-empty end in the NotImplementedException below.
				if (CollectionUtil.IsNullOrEmpty(args))
				{
					var constructor = type.GetConstructor(
						BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
						null, Type.EmptyTypes, null);
					if (constructor == null)
						throw new NotImplementedException("Could not find empty constructor for type '" + type.FullName + "'!");
					// An exception thrown by the constructor comes out of ConstructorInfo.Invoke
					// as TargetInvocationException before the catch wraps it.
					return constructor.Invoke(new Object[0]);
				}

				throw new NotImplementedException("Constructor with parameters is not supported " + type.FullName + "'!");
			}
			catch (Exception e)
			{
				throw ExceptionUtil.Create(e, new Item("TYPE", type.FullName));
			}
		}
	}
}
