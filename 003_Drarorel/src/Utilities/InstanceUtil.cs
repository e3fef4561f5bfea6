using System;
using Drarorel.Runtime;

namespace Drarorel.Utilities
{
	public static class InstanceUtil
	{
		private static readonly object syncRoot = new object();

		/// <summary>
		/// Lazy creation under one lock shared by all types, so the field is filled at most once
		/// even when threads race.
		/// </summary>
		public static T Create<T>(ref T value) where T : class
		{
			lock (syncRoot)
			{
				// ReSharper disable once InvertIf
				if (value == null)
				{
					value = InstanceFactory.Create(typeof(T)) as T;
				}

				return value;
			}
		}

		/// <summary>
		/// Disposes the value, if any, and clears the field.
		/// </summary>
		public static void Dispose<T>(ref T value) where T : class, IDisposable
		{
			if (value != null) value.Dispose();
			value = null;
		}

		/// <summary>
		/// True where the reference is null; it can be called on a null value.
		/// </summary>
		public static bool IsNull(this object value)
		{
			return value == null;
		}

		public static T Create<T>(params object[] args) where T : class
		{
			// Empty or null args pick the parameterless creation path.
			if (CollectionUtil.IsNullOrEmpty(args))
			{
				return InstanceFactory.Create(typeof(T)) as T;
			}

			return InstanceFactory.Create(typeof(T), args) as T;
		}

		public static T Create<T>(Type type, params object[] args) where T : class
		{
			if (CollectionUtil.IsNullOrEmpty(args))
			{
				return InstanceFactory.Create(type) as T;
			}

			return InstanceFactory.Create(type, args) as T;
		}
	}
}
