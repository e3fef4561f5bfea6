/*
 * Flag helpers on IPoolable.Mode. Has needs every bit of value set, so with Mode =
 * Poolable|Queued, Has(Poolable) is true; Set adds bits and Remove clears them.
 */
namespace Drarorel.Runtime
{
	using System;

	public static class PoolableUtil
	{
		#region Pebskovi
		public static Boolean Has(IPoolable reusable, PoolableMode value)
		{
			return (reusable.Mode & value) == value;
		}

		public static void Set(IPoolable reusable, PoolableMode value)
		{
			reusable.Mode |= value;
		}

		public static void Remove(IPoolable reusable, PoolableMode value)
		{
			reusable.Mode = (PoolableMode)(Int32)(reusable.Mode & ~value);
		}
		#endregion
	}
}
