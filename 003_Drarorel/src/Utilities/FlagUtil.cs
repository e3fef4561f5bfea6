/*
 * Bit tests and updates on enum and long values; positions are checked to lie in 0 to 63 before
 * shifting.
 */
using System;

namespace Drarorel.Utilities
{
	public static class FlagUtil
	{
		public static bool Contains<TEnum>(TEnum flags, TEnum flag) where TEnum : IConvertible
		{
			// True when any bit of flag is also set in flags.
			return (flags.ToInt64(null) & flag.ToInt64(null)) > 0;
		}

		public static long Set(long item, int pos, bool value)
		{
			if (pos < 0 || pos > 63)
			{
				throw new OverflowException(string.Format("Position '{0}' is out of range ", pos));
			}

			// Set(0, 3, true) gives 8, and Set(8, 3, false) gives 0.
			return value
				? item | (1L << pos)
				: item & ~(1L << pos);
		}

		public static bool Get(long item, int pos)
		{
			if (pos < 0 || pos > 63)
			{
				throw new OverflowException(string.Format("Position '{0}' is out of range ", pos));
			}

			var mask = (1L << pos);

			return ((item & mask) == mask);
		}
	}
}
