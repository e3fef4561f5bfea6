/*
 * Fixed durations, base-date conversions, elapsed-time checks and text formatting for DateTime and
 * TimeSpan values. Two base dates are used: 1 January 1970 and 1 January 2000. Every "current"
 * value comes from DateTime.UtcNow, so callers should pass UTC times to the elapsed-time and
 * duration helpers for the results to be meaningful. DateTime.MinValue acts as an unset marker:
 * the millisecond conversions map it to and from zero, and the checks can treat it as false. Apart
 * from the base dates and their millisecond counts, nothing is kept between calls.
 */
using System;
using System.Globalization;
using Drarorel.Runtime;

namespace Drarorel.Utilities
{
	public static class DateTimeUtil
	{
		/// <summary>
		/// Shared fixed intervals for timeouts and checks. The minute and hour entries are built
		/// from seconds, so TS_MINUTES_01 equals TS_SECONDS_60 and TS_HOURS_01 equals
		/// TS_MINUTES_60.
		/// </summary>
		public static readonly TimeSpan TS_MILLISECONDS_001 = TimeSpan.FromMilliseconds(1);
		public static readonly TimeSpan TS_MILLISECONDS_002 = TimeSpan.FromMilliseconds(2);
		public static readonly TimeSpan TS_MILLISECONDS_005 = TimeSpan.FromMilliseconds(5);
		public static readonly TimeSpan TS_MILLISECONDS_010 = TimeSpan.FromMilliseconds(10);
		public static readonly TimeSpan TS_MILLISECONDS_020 = TimeSpan.FromMilliseconds(20);
		public static readonly TimeSpan TS_MILLISECONDS_030 = TimeSpan.FromMilliseconds(30);
		public static readonly TimeSpan TS_MILLISECONDS_050 = TimeSpan.FromMilliseconds(50);
		public static readonly TimeSpan TS_MILLISECONDS_060 = TimeSpan.FromMilliseconds(60);
		public static readonly TimeSpan TS_MILLISECONDS_100 = TimeSpan.FromMilliseconds(100);
		public static readonly TimeSpan TS_MILLISECONDS_200 = TimeSpan.FromMilliseconds(200);
		public static readonly TimeSpan TS_MILLISECONDS_300 = TimeSpan.FromMilliseconds(300);
		public static readonly TimeSpan TS_MILLISECONDS_500 = TimeSpan.FromMilliseconds(500);
		public static readonly TimeSpan TS_SECONDS_01 = TimeSpan.FromSeconds(1);
		public static readonly TimeSpan TS_SECONDS_02 = TimeSpan.FromSeconds(2);
		public static readonly TimeSpan TS_SECONDS_05 = TimeSpan.FromSeconds(5);
		public static readonly TimeSpan TS_SECONDS_10 = TimeSpan.FromSeconds(10);
		public static readonly TimeSpan TS_SECONDS_20 = TimeSpan.FromSeconds(20);
		public static readonly TimeSpan TS_SECONDS_30 = TimeSpan.FromSeconds(30);
		public static readonly TimeSpan TS_SECONDS_60 = TimeSpan.FromSeconds(60);
		public static readonly TimeSpan TS_MINUTES_01 = TimeSpan.FromSeconds(60);
		public static readonly TimeSpan TS_MINUTES_02 = TimeSpan.FromSeconds(120);
		public static readonly TimeSpan TS_MINUTES_05 = TimeSpan.FromSeconds(300);
		public static readonly TimeSpan TS_MINUTES_10 = TimeSpan.FromSeconds(600);
		public static readonly TimeSpan TS_MINUTES_20 = TimeSpan.FromSeconds(1200);
		public static readonly TimeSpan TS_MINUTES_30 = TimeSpan.FromSeconds(1800);
		public static readonly TimeSpan TS_MINUTES_60 = TimeSpan.FromSeconds(3600);
		public static readonly TimeSpan TS_HOURS_01 = TimeSpan.FromSeconds(3600);
		public static readonly TimeSpan TS_HOURS_02 = TimeSpan.FromSeconds(7200);
		public static readonly TimeSpan TS_HOURS_05 = TimeSpan.FromSeconds(18000);
		public static readonly TimeSpan TS_HOURS_12 = TimeSpan.FromSeconds(43200);
		public static readonly TimeSpan TS_HOURS_24 = TimeSpan.FromSeconds(86400);
		public static readonly TimeSpan TS_HOURS_48 = TimeSpan.FromSeconds(172800);

		// main time

		// new DateTime(1970, 1, 1) = 621355968000000000
		private static readonly DateTime mainTime = new DateTime(1970, 1, 1);
		/// <summary>
		/// Dividing by 10000 ticks per millisecond gives 62135596800000 ms from year 1 to 1970.
		/// Subtracting this from a current tick count in milliseconds gives Unix-epoch
		/// milliseconds.
		/// </summary>
		private static readonly long mainTimeMilliseconds = mainTime.Ticks / TimeSpan.TicksPerMillisecond;

		// milenium time (2000)

		// new DateTime(2000, 1, 1) = 630822816000000000
		private static readonly DateTime mileniumTime = new DateTime(2000, 1, 1);
		/// <summary>
		/// 630822816000000000 ticks divided by 10000 gives 63082281600000 ms from year 1 to 2000,
		/// the base for the Milenium counters.
		/// </summary>
		private static readonly long mileniumTimeMilliseconds = mileniumTime.Ticks / TimeSpan.TicksPerMillisecond;

		#region Properties

		/// <summary>
		/// Значение даты-базовой 1970 года.
		/// </summary>
		public static DateTime MainTime
		{
			get { return mainTime; }
		}

		/// <summary>
		/// Количествов миллисекунд прошедших с dateTime(1970) у даты 1970(00:00 01.01.1970).
		/// </summary>
		public static long MainTimeMilliseconds
		{
			get { return mainTimeMilliseconds; }
		}

		/// <summary>
		/// Количествов миллисекунд прошедших с dateTime(1970).
		/// </summary>
		public static long MainTimeCurrentMilliseconds
		{
			get
			{
				// Integer division truncates the current ticks to whole milliseconds before the
				// 1970 count is removed, so the result is whole Unix milliseconds counted from UTC
				// now.
				return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond - mainTimeMilliseconds;
			}
		}

		/// <summary>
		/// Количествов секунд прошедших с dateTime(1970).
		/// </summary>
		public static long MainTimeSeconds
		{
			get
			{
				// Truncating division, so 1999 ms gives 1 s.
				return MainTimeCurrentMilliseconds / 1000;
			}
		}

		/// <summary>
		/// Значение даты-базовой тысячелетия(01.01.2000).
		/// </summary>
		public static DateTime MileniumTime
		{
			get { return mileniumTime; }
		}

		/// <summary>
		/// Количествов миллисекунд прошедших с тысячелетием у даты тысячелетия(00:00 01.01.2000).
		/// </summary>
		public static long MileniumTimeMilliseconds
		{
			get { return mileniumTimeMilliseconds; }
		}

		/// <summary>
		/// Количествов миллисекунд прошедших с тысячелетием.
		/// </summary>
		public static long MilleniumTimeCurrentMilliseconds
		{
			get
			{
				// Same calculation as MainTimeCurrentMilliseconds, but counted from the 2000 base.
				return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond - mileniumTimeMilliseconds;
			}
		}

		/// <summary>
		/// Количествов секунд прошедших с тысячелетием.
		/// </summary>
		public static long MilleniumTimeSeconds
		{
			get
			{
				return MilleniumTimeCurrentMilliseconds / 1000;
			}
		}

		#endregion

		#region Utility

		/// <summary>
		/// Inverse of MainTimeCurrentMilliseconds: 0 gives the 1970 base date itself, unlike
		/// FromMainTime, which maps 0 to DateTime.MinValue.
		/// </summary>
		public static DateTime FromMain(long unixMilliseconds)
		{
			return mainTime.AddMilliseconds(unixMilliseconds);
		}

		public static short WeekOfYear(DateTime dateTime)
		{
			// Uses the invariant Gregorian calendar with weeks starting on Monday. Week 1 is the
			// week holding 1 January, so 1 January is always week 1, even on a Sunday.
			return (short)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dateTime, CalendarWeekRule.FirstDay, System.DayOfWeek.Monday);
		}

		public static bool IsUndefined(DateTime dateTime)
		{
			// The 1970 base date counts as unset alongside MinValue and MaxValue, since FromMain
			// turns a zero count into it.
			return dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue || dateTime == mainTime;
		}

		public static short DayOfWeek(DateTime dateTime, bool fromZero)
		{
			// Remaps .NET's Sunday-first numbering (Sunday = 0) to Monday = 1 through Sunday = 7.
			// With fromZero, Monday becomes 0 and Sunday 6.
			var dayOfWeek = dateTime.DayOfWeek != System.DayOfWeek.Sunday ? (short)dateTime.DayOfWeek : (short)7;

			return (fromZero ? (short)(dayOfWeek - 1) : dayOfWeek);
		}

		#endregion

		#region Subtract time

		public static TimeSpan SubtractMain()
		{
			return DateTime.UtcNow.Subtract(mainTime);
		}

		public static long SubtractMainMilliseconds()
		{
			// The cast truncates fractional milliseconds toward zero.
			return (long)DateTime.UtcNow.Subtract(mainTime).TotalMilliseconds;
		}

		public static TimeSpan SubtractMain(DateTime value)
		{
			return value.Subtract(mainTime);
		}

		public static int SubtractMileniumSeconds()
		{
			// Whole seconds since 2000 fit in an int for about 68 years past the base.
			return (int)DateTime.UtcNow.Subtract(mileniumTime).TotalSeconds;
		}

		public static long SubtractMainMilliseconds(DateTime value)
		{
			return (long)value.Subtract(mainTime).TotalMilliseconds;
		}

		public static TimeSpan SubtractMilenium(DateTime value)
		{
			return value.Subtract(mileniumTime);
		}

		public static TimeSpan SubtractMilenium()
		{
			return DateTime.UtcNow.Subtract(mileniumTime);
		}

		/// <summary>
		/// Extension form: the result is positive for past values and negative when value lies in
		/// the future.
		/// </summary>
		public static TimeSpan SubtractNow(this DateTime value)
		{
			return DateTime.UtcNow.Subtract(value);
		}

		#endregion

		#region Subtract milliseconds

		/// <summary>
		/// Возвращает количество миллисекунд между двумя датами.
		/// </summary>
		/// <param name="end">Дата конца.</param>
		/// <param name="start">Дата начала.</param>
		/// <returns>Разница в миллисекундах.</returns>
		public static long SubtractMilliseconds(DateTime end, DateTime start)
		{
			// If either side is unset, the result is 0 rather than a span reaching back to year 1.
			if (end == DateTime.MinValue || start == DateTime.MinValue)
			{
				return 0;
			}

			return (long)end.Subtract(start).TotalMilliseconds;
		}

		#endregion

		#region ToXXX

		public static DateTime FromMainTime(long value)
		{
			// Zero round-trips with ToMainTime: 0 means unset and becomes MinValue rather than the
			// 1970 base date.
			if (value == 0)
			{
				return DateTime.MinValue;
			}

			return mainTime.AddMilliseconds(value);
		}
		
		public static double ToMainTime(DateTime date)
		{
			// MinValue maps back to 0; for any other date the double keeps fractional
			// milliseconds.
			if (date == DateTime.MinValue)
			{
				return 0;
			}

			return date.Subtract(mainTime).TotalMilliseconds;
		}

		#endregion

		#region Checks

		public static bool IsTrue(DateTime time, TimeSpan interval, bool minValueIsFalse = true)
		{
			// True only when the elapsed time is strictly longer than interval. With
			// minValueIsFalse, an unset MinValue time gives false; without it, the huge elapsed
			// span gives true.
			return (!minValueIsFalse || time != DateTime.MinValue) && DateTime.UtcNow.Subtract(time) > interval;
		}

		public static bool IsOver(DateTime time, TimeSpan interval, bool minValueIsFalse = true)
		{
			// Same as IsTrue, except that an elapsed time exactly equal to interval also counts.
			return (!minValueIsFalse || time != DateTime.MinValue) && DateTime.UtcNow.Subtract(time) >= interval;
		}

		public static bool IsLess(DateTime time, TimeSpan interval, bool minValueIsFalse = true)
		{
			// True while the elapsed time is at most interval. A future time gives a negative
			// span, so it is true as well.
			return (!minValueIsFalse || time != DateTime.MinValue) && DateTime.UtcNow.Subtract(time) <= interval;
		}

		#endregion

		#region Duration

		public static TimeSpan ToDuration(DateTime start)
		{
			return DateTime.UtcNow.Subtract(start);
		}
		
		public static long ToDurationMilliseconds(DateTime start)
		{
			return (long)DateTime.UtcNow.Subtract(start).TotalMilliseconds;
		}

		public static string ToDurationString(this DateTime start)
		{
			// Uses the long format, so 90 seconds prints as 00:01:30.
			return ToString(DateTime.UtcNow.Subtract(start));
		}

		#endregion

		#region ToString

		public static string ToString(DateTime value)
		{
			// No format provider is passed, so the current culture supplies the calendar and the
			// ':' time separator.
			return value.ToString("yyyy-MM-dd HH:mm:ss");
		}

		public static string ToString(TimeSpan span)
		{
			return ToString(span, true);
		}

		public static string ToString(TimeSpan span, bool longFormat)
		{
			// A negative span gets a '-' prefix and is then formatted by its absolute value.
			var result = span.Ticks < 0
				? "-"
				: "";

			if (span.Ticks < 0)
			{
				span = span.Duration();
			}

			// Days appear only when nonzero: 1 day 2 h 3 min 4 s 5 ms gives 01.02:03:04.005.
			if (span.Days > 0)
			{
				result += span.Days.ToString("00") + ".";
			}

			// The short format drops zero hours.
			if (span.Hours > 0 || longFormat)
			{
				result += span.Hours.ToString("00") + ":";
			}

			// Minutes are forced once anything precedes them. In the short format, -5 s gives
			// -00:05, while 45 s gives just 45.
			if (result.Length > 0 || span.Minutes > 0 || longFormat)
			{
				result += span.Minutes.ToString("00") + ":";
			}

			result += span.Seconds.ToString("00");

			// Milliseconds are appended only when nonzero, always as three digits.
			if (span.Milliseconds > 0)
			{
				result += "." + span.Milliseconds.ToString("000");
			}

			return result;
		}

		#endregion
	}
}
