/*
 * Increments, decrements, assignments and additions on int and long fields under one shared lock.
 * Every update made through this class is therefore serialized with every other, whatever field it
 * targets. Each method returns the field's new value.
 */
namespace Drarorel.Utilities
{
	public static class InterlockedUtil
	{
		private static readonly object syncRoot = new object();

		public static int Increment(ref int location)
		{
			lock (syncRoot)
			{
				return ++location;
			}
		}

		public static long Increment(ref long location)
		{
			lock (syncRoot)
			{
				return ++location;
			}
		}

		public static int Decrement(ref int location)
		{
			lock (syncRoot)
			{
				return --location;
			}
		}

		public static long Decrement(ref long location)
		{
			lock (syncRoot)
			{
				return --location;
			}
		}

		public static int Exchange(ref int location, int value)
		{
			lock (syncRoot)
			{
				// Exchange returns the value just stored, not the previous one.
				return location = value;
			}
		}

		public static long Exchange(ref long location, long value)
		{
			lock (syncRoot)
			{
				return location = value;
			}
		}

		public static int Add(ref int location, int value)
		{
			lock (syncRoot)
			{
				return location += value;
			}
		}

		public static long Add(ref long location, long value)
		{
			lock (syncRoot)
			{
				return location += value;
			}
		}
	}
}
