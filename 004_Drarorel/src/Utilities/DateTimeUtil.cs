using System;
using System.Globalization;

using Drarorel.Runtime;

namespace Drarorel.Utilities
{
    /// <summary>
    /// A helper for the <see cref="DateTime"/>, <see cref="TimeSpan"/> type.
    /// </summary>
    public static class DateTimeUtil
    {
        #region Fields

        /// <summary>
        /// The time span of one millisecond.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_001 = TimeSpan.FromMilliseconds(1);
        /// <summary>
        /// The time span of 2 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_002 = TimeSpan.FromMilliseconds(2);
        /// <summary>
        /// The time span of 5 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_005 = TimeSpan.FromMilliseconds(5);
        /// <summary>
        /// The time span of 10 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_010 = TimeSpan.FromMilliseconds(10);
        /// <summary>
        /// The time span of 20 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_020 = TimeSpan.FromMilliseconds(20);
        /// <summary>
        /// The time span of 30 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_030 = TimeSpan.FromMilliseconds(30);
        /// <summary>
        /// The time span of 50 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_050 = TimeSpan.FromMilliseconds(50);
        /// <summary>
        /// The time span of 60 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_060 = TimeSpan.FromMilliseconds(60);
        /// <summary>
        /// The time span of 100 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_100 = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// The time span of 200 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_200 = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// The time span of 500 milliseconds.
        /// </summary>
        public static readonly TimeSpan TS_MILLISECONDS_500 = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// The time span of 1 second.
        /// </summary>
        public static readonly TimeSpan TS_SECONDS_01 = TimeSpan.FromSeconds(1);
        /// <summary>
        /// The time span of 2 seconds.
        /// </summary>
        public static readonly TimeSpan TS_SECONDS_02 = TimeSpan.FromSeconds(2);
        /// <summary>
        /// The time span of 5 seconds.
        /// </summary>
        public static readonly TimeSpan TS_SECONDS_05 = TimeSpan.FromSeconds(5);
        /// <summary>
        /// The time span of 10 seconds.
        /// </summary>
        public static readonly TimeSpan TS_SECONDS_10 = TimeSpan.FromSeconds(10);
        /// <summary>
        /// The time span of 20 seconds.
        /// </summary>
        public static readonly TimeSpan TS_SECONDS_20 = TimeSpan.FromSeconds(20);
        /// <summary>
        /// The time span of 30 seconds.
        /// </summary>
        public static readonly TimeSpan TS_SECONDS_30 = TimeSpan.FromSeconds(30);
        /// <summary>
        /// The time span of 1 minute.
        /// </summary>
        public static readonly TimeSpan TS_MINUTES_01 = TimeSpan.FromMinutes(1);
        /// <summary>
        /// The time span of 2 minutes.
        /// </summary>
        public static readonly TimeSpan TS_MINUTES_02 = TimeSpan.FromMinutes(2);
        /// <summary>
        /// The time span of 5 minutes.
        /// </summary>
        public static readonly TimeSpan TS_MINUTES_05 = TimeSpan.FromMinutes(5);
        /// <summary>
        /// The time span of 10 minutes.
        /// </summary>
        public static readonly TimeSpan TS_MINUTES_10 = TimeSpan.FromMinutes(10);
        /// <summary>
        /// The time span of 20 minutes.
        /// </summary>
        public static readonly TimeSpan TS_MINUTES_20 = TimeSpan.FromMinutes(20);
        /// <summary>
        /// The time span of 30 minutes.
        /// </summary>
        public static readonly TimeSpan TS_MINUTES_30 = TimeSpan.FromMinutes(30);
        /// <summary>
        /// The time span of 1 hour.
        /// </summary>
        public static readonly TimeSpan TS_HOURS_01 = TimeSpan.FromHours(1);
        /// <summary>
        /// The time span of 2 hours.
        /// </summary>
        public static readonly TimeSpan TS_HOURS_02 = TimeSpan.FromHours(2);
        /// <summary>
        /// The time span of 6 hours.
        /// </summary>
        public static readonly TimeSpan TS_HOURS_06 = TimeSpan.FromHours(6);
        /// <summary>
        /// The time span of 12 hours.
        /// </summary>
        public static readonly TimeSpan TS_HOURS_12 = TimeSpan.FromHours(12);
        /// <summary>
        /// The time span of 24 hours.
        /// </summary>
        public static readonly TimeSpan TS_HOURS_24 = TimeSpan.FromHours(24);
        /// <summary>
        /// The time span of 48 hours.
        /// </summary>
        public static readonly TimeSpan TS_HOURS_48 = TimeSpan.FromHours(48);

        /// <summary>
        /// These epoch fields are assigned once in the static constructor, and every conversion in
        /// this class depends on them.
        /// </summary>
        private static readonly DateTime mainTime;
        private static readonly long mainTimeMilliseconds;
        private static readonly DateTime mileniumTime;
        private static readonly long mileniumTimeMilliseconds;

        #endregion

        /// <summary>
        /// Initializes the static fields.
        /// </summary>
        static DateTimeUtil()
        {
            // The epoch is built with DateTimeKind.Unspecified. Subtraction on DateTime ignores
            // Kind, so a local-time argument is treated as if it were UTC.
            DateTimeUtil.mainTime = new System.DateTime(1970, 1, 1);
            // This stores the epoch as milliseconds since 0001-01-01, so current-time offsets need
            // only one subtraction. 1970-01-01 gives 62135596800000.
            DateTimeUtil.mainTimeMilliseconds = DateTimeUtil.mainTime.Ticks / TimeSpan.TicksPerMillisecond;

            DateTimeUtil.mileniumTime = new DateTime(2000, 1, 1);
            // This is the same idea for 2000-01-01, which gives 63082281600000 milliseconds since
            // 0001-01-01.
            DateTimeUtil.mileniumTimeMilliseconds = DateTimeUtil.mileniumTime.Ticks / TimeSpan.TicksPerMillisecond;
        }

        #region Properties

        /// <summary>
        /// Gets the 1970-01-01 datetime.
        /// </summary>
        public static DateTime MainTime { get { return DateTimeUtil.mainTime; } }
        /// <summary>
        /// Gets the 1970-01-01 datetime in milliseconds.
        /// </summary>
        public static long MainTimeMilliseconds { get { return DateTimeUtil.mainTimeMilliseconds; } }
        /// <summary>
        /// Gets the number of milliseconds elapsed since 1970-01-01 datetime.
        /// </summary>
        public static long MainTimeCurrentMilliseconds { get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond - DateTimeUtil.mainTimeMilliseconds; } }
        /// <summary>
        /// Gets the number of seconds elapsed since UNIX time.
        /// </summary>
        public static long MainTimeSeconds { get { return DateTimeUtil.MainTimeCurrentMilliseconds / 1000L; } }
        /// <summary>
        /// Gets the 2000-01-01 datetime.
        /// </summary>
        public static DateTime MileniumTime { get { return DateTimeUtil.mileniumTime; } }
        /// <summary>
        /// Gets the 2000-01-01 datetime in milliseconds.
        /// </summary>
        public static long MileniumTimeMilliseconds { get { return DateTimeUtil.mileniumTimeMilliseconds; } }
        /// <summary>
        /// Gets the number of milliseconds elapsed since 2000-01-01 datetime.
        /// </summary>
        public static long MilleniumTimeCurrentMilliseconds { get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond - DateTimeUtil.mileniumTimeMilliseconds; } }
        /// <summary>
        /// Gets the number of seconds elapsed since 2000-01-01 datetime.
        /// </summary>
        public static long MilleniumTimeSeconds { get { return DateTimeUtil.MilleniumTimeCurrentMilliseconds / 1000L; } }
        /// <summary>
        /// Gets the number of seconds elapsed since Millennium.
        /// </summary>
        public static int SecondsSinceMillennium { get { return (int)(DateTime.UtcNow - mileniumTime).TotalSeconds; } }

        #endregion

        /// <summary>
        /// Converts the milliseconds elapsed since 1970-01-01 to a <see cref="DateTime"/>.
        /// </summary>
        /// <param name="unixMilliseconds">The value.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        public static DateTime FromMain(long unixMilliseconds)
        {
            // This does not special-case zero, unlike FromMainTime. Here 0 returns 1970-01-01
            // instead of DateTime.MinValue. AddMilliseconds throws if the result falls outside the
            // DateTime range.
            return DateTimeUtil.mainTime.AddMilliseconds(unixMilliseconds);
        }
        /// <summary>
        /// Gets the week value of the <see cref="DateTime"/>.
        /// </summary>
        /// <param name="dateTime">The value.</param>
        /// <returns>The week of the year.</returns>
        public static short WeekOfYear(DateTime dateTime)
        {
            // The first week of the year is the one containing January 1, and weeks begin on
            // Monday. Late December dates can therefore return week 53. The result is not ISO 8601
            // week numbering.
            return (short)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dateTime, CalendarWeekRule.FirstDay, System.DayOfWeek.Monday);
        }

        /// <summary>
        /// Determines if the <see cref="DateTime"/> is the specified value.
        /// </summary>
        /// <param name="dateTime">The datetime to be tested.</param>
        /// <returns><c>true</c> if the datetime is <see cref="DateTime.MinValue"/>, <see cref="DateTime.MaxValue"/> or 1970-01-01, otherwise <c>false</c>.</returns>
        public static bool IsUndefined(DateTime dateTime)
        {
            // The epoch counts as undefined because FromMain(0) and other zero millisecond values
            // produce it. A real event at exactly 1970-01-01 00:00 is indistinguishable from an
            // unset value.
            return dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue || dateTime == mainTime;
        }
        /// <summary>
        /// Gets the number of the day of week.
        /// </summary>
        /// <param name="dateTime">The <see cref="DateTime"/> value.</param>
        /// <param name="fromZero">True, it starts from 0, otherwise, start with 1.</param>
        /// <returns>The number of day of week.</returns>
        public static short DayOfWeek(DateTime dateTime, bool fromZero)
        {
            // Sunday, which is 0 in System.DayOfWeek, maps to 7, so the week runs Monday=1 through
            // Sunday=7. With fromZero the range becomes Monday=0 through Sunday=6.
            short result = (short)dateTime.DayOfWeek == 0 ? (short)7 : (short)dateTime.DayOfWeek;

            if (fromZero)
                result--;

            return result;
        }
        /// <summary>
        /// Subtracts the 1970-01-01 datetime.
        /// </summary>
        /// <returns>The differential.</returns>
        public static TimeSpan SubtractMain()
        {
            return DateTime.UtcNow.Subtract(mainTime);
        }
        /// <summary>
        /// Subtracts the 1970-01-01 datetime.
        /// </summary>
        /// <returns>The differential.</returns>
        public static long SubtractMainMilliseconds()
        {
            // The cast truncates the fractional milliseconds toward zero instead of rounding them.
            return (long)DateTime.UtcNow.Subtract(mainTime).TotalMilliseconds;
        }
        /// <summary>
        /// Subtracts the 1970-01-01 datetime.
        /// </summary>
        /// <param name="value">The datetime value.</param>
        /// <returns>The differential.</returns>
        public static TimeSpan SubtractMain(DateTime value)
        {
            return value.Subtract(mainTime);
        }
        /// <summary>
        /// Gets the number of seconds elapsed since the start of the millennium.
        /// </summary>
        /// <returns>The number of seconds requested.</returns>
        public static int SubtractMileniumSeconds()
        {
            // The cast to int holds until about 2068, when seconds since 2000 exceed int.MaxValue
            // (2147483647).
            return (int)DateTime.UtcNow.Subtract(mileniumTime).TotalSeconds;
        }
        /// <summary>
        /// Gets the number of millisconds elapsed since 1970-01-01 datetime.
        /// </summary>
        /// <param name="value">The datetime value.</param>
        /// <returns>The differential.</returns>
        public static long SubtractMainMilliseconds(DateTime value)
        {
            return (long)value.Subtract(mainTime).TotalMilliseconds;
        }
        /// <summary>
        /// Subtracts the 2000-01-01 datetime.
        /// </summary>
        /// <param name="value">The datetime value.</param>
        /// <returns>The differential.</returns>
        public static TimeSpan SubtractMilenium(DateTime value)
        {
            return value.Subtract(mileniumTime);
        }
        /// <summary>
        /// Subtracts the 2000-01-01 datetime.
        /// </summary>
        /// <returns>The differential.</returns>
        public static TimeSpan SubtractMilenium()
        {
            return DateTime.UtcNow.Subtract(mileniumTime);
        }
        /// <summary>
        /// Subtracts the time from the current time <see cref="DateTime.UtcNow"/>.
        /// </summary>
        /// <param name="value">The start date.</param>
        /// <returns>The differential.</returns>
        public static TimeSpan SubtractNow(DateTime value)
        {
            return DateTime.UtcNow.Subtract(value);
        }
        /// <summary>
        /// Subtracts the end time minus the start time.
        /// </summary>
        /// <param name="end">The end date.</param>
        /// <param name="start">The start date.</param>
        /// <returns>The time difference in milliseconds or 0 if any is undefined.</returns>
        public static long SubtractMilliseconds(DateTime end, DateTime start)
        {
            // DateTime.MinValue on either side means unset, and this returns 0 instead of a
            // difference of about two thousand years.
            if (end == DateTime.MinValue || start == DateTime.MinValue)
                return 0;

            // A start later than end yields a negative value. Fractional milliseconds are
            // truncated.
            return (long)(end.Subtract(start).TotalMilliseconds);
        }
        /// <summary>
        /// Converts the milliseconds elapsed since 1970-01-01 to a <see cref="DateTime"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The <see cref="DateTime"/>, or <see cref="DateTime.MinValue"/> if the value is 0.</returns>
        public static DateTime FromMainTime(long value)
        {
            // Zero is the unset marker and maps back to DateTime.MinValue, mirroring ToMainTime.
            // This is the round trip: MinValue to 0 to MinValue.
            if (value == 0)
                return DateTime.MinValue;

            return DateTimeUtil.mainTime.AddMilliseconds(value);
        }
        /// <summary>
        /// Converts a UTC to Unix milliseconds.
        /// </summary>
        /// <param name="date">The DateTime to convert.</param>
        /// <returns>A number of milliseconds since the beginning of the Unix Epoch (Midnight 1970-01-01).</returns>
        public static double ToMainTime(DateTime date)
        {
            if (date == DateTime.MinValue)
                return 0;

            // The return value is a double and keeps sub-millisecond fractions. Dates before 1970
            // give negative values.
            return (date.Subtract(mainTime)).TotalMilliseconds;
        }
        /// <summary>
        /// Prints the value in <see cref="DateTime.ToString(string)"/>format.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The string with the value.</returns>
        public static string ToString(DateTime value)
        {
            // HH is the 24-hour clock. The format has no culture-specific separators except
            // through the current culture's date separator handling of '-' and ':'.
            return value.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// Determines if the start time is greater than the interval.
        /// </summary>
        /// <param name="time">The start time.</param>
        /// <param name="interval">The limit.</param>
        /// <param name="minValueIsFalse">True, if min value is not a valid test.</param>
        /// <returns>True, if the start time is greater than the interval, otherwise, false.</returns>
        public static bool IsTrue(DateTime time, TimeSpan interval, bool minValueIsFalse = true)
        {
            // Unlike IsOver and IsLess, this returns false for MinValue when minValueIsFalse is
            // set. Otherwise it compares normally, so MinValue is then always past any realistic
            // interval.
            if (minValueIsFalse && time == DateTime.MinValue)
                return false;

            return DateTime.UtcNow.Subtract(time) > interval;
        }
        /// <summary>
        /// Determines if the start time is greater or equal to the interval.
        /// </summary>
        /// <param name="time">The start time.</param>
        /// <param name="interval">The limit.</param>
        /// <param name="minValueIsFalse">True, if min value is not a valid test.</param>
        /// <returns>True, if the start time is greater or equal than the interval, otherwise, false.</returns>
        public static bool IsOver(DateTime time, TimeSpan interval, bool minValueIsFalse = true)
        {
            // For MinValue the result is decided by the flag alone, without comparing, so a
            // default call returns false.
            if (time == DateTime.MinValue)
                return !minValueIsFalse;

            return DateTime.UtcNow.Subtract(time) >= interval;
        }
        /// <summary>
        /// Determines if the start time is less than or equal to the interval.
        /// </summary>
        /// <param name="time">The start time.</param>
        /// <param name="interval">The limit.</param>
        /// <param name="minValueIsFalse">True, if min value is not a valid test.</param>
        /// <returns>True, if the start time is less than or equal to than the interval, otherwise, false.</returns>
        public static bool IsLess(DateTime time, TimeSpan interval, bool minValueIsFalse = true)
        {
            if (time == DateTime.MinValue)
                return !minValueIsFalse;

            // A time in the future gives a negative elapsed value, so this returns true for any
            // non-negative interval.
            return DateTime.UtcNow.Subtract(time) <= interval;
        }
        /// <summary>
        /// Gets the difference between current time and the specified value.
        /// </summary>
        /// <param name="start">The start time.</param>
        /// <returns>The time elapsed since the start time.</returns>
        public static TimeSpan ToDuration(DateTime start)
        {
            return DateTime.UtcNow.Subtract(start);
        }
        /// <summary>
        /// Gets the difference between current time and the specified value.
        /// </summary>
        /// <param name="start">The start time.</param>
        /// <returns>The time elapsed since the start time in milliseconds.</returns>
        public static long ToDurationMilliseconds(DateTime start)
        {
            return (long)DateTime.UtcNow.Subtract(start).TotalMilliseconds;
        }
        /// <summary>
        /// Gets the difference between current time and the specified value.
        /// </summary>
        /// <param name="start">The start time.</param>
        /// <returns>The duration in human format.</returns>
        public static string ToDurationString(DateTime start)
        {
            // The time elapsed since start is printed with the long format. A future start prints
            // with a leading '-'.
            return DateTimeUtil.ToString(DateTime.UtcNow.Subtract(start));
        }
        /// <summary>
        /// Print values "dd.hh:mm:ss:ms", for example, "-00.00:00:00.000".
        /// </summary>
        /// <param name="span">The <see cref="TimeSpan"/>.</param>
        /// <returns>A string with the duration in human format.</returns>
        public static string ToString(TimeSpan span)
        {
            return ToString(span, true);
        }
        /// <summary>
        /// Print values "dd.hh:mm:ss:ms", for example, "-00.00:00:00.000".
        /// </summary>
        /// <param name="span">The <see cref="TimeSpan"/>.</param>
        /// <param name="longFormat"><c>true</c> to preserve the full information, <c>false</c> to save space.</param>
        /// <returns>A string with the duration in human format.</returns>
        public static string ToString(TimeSpan span, bool longFormat)
        {
            // The pooled builder is preferred. Disposing it in the using block hands it back, and
            // if the pool gives none, a fresh builder is used.
            using (TextBuilder tb = Runtime.InstanceProvider.TryGet<TextBuilder>() ?? new TextBuilder())
            {
                // An Undefined mode marks a builder not obtained from the provider. Formatting
                // still goes on with it after the log entry.
                if (tb.Mode == InstanceMode.Undefined)
                {
                    Diagnostics.Logger.WriteError("DateTimeUtil.ToString.TextBuilder", "Get of instance resulted in null value! Defaulting...");
                }

                // The sign is written once, and then the span is made positive so the components
                // below are all non-negative.
                if (span.Ticks < 0)
                {
                    tb.Append('-');

                    span = span.Duration();
                }

                // Days print only when non-zero, with at least two digits, so 3 days prints as
                // "03.".
                if (span.Days > 0)
                {
                    tb.Append(span.Days.ToString("00")).Append('.');
                }
                // Hours are skipped in the short format when zero.
                if (span.Hours > 0 || longFormat)
                {
                    tb.Append(span.Hours.ToString("00")).Append(':');
                }
                // tb.Length > 0 forces minutes once any earlier part or the '-' sign is written.
                // This keeps fields from being misread, so for example 1 day and 5 seconds prints
                // "01.00:05" short.
                if (tb.Length > 0 || span.Minutes > 0 || longFormat)
                {
                    tb.Append(span.Minutes.ToString("00")).Append(':');
                }
                tb.Append(span.Seconds.ToString("00"));

                // Milliseconds appear only when non-zero. 90.25 s long prints "00:01:30.250", and
                // exactly 90 s prints "00:01:30".
                if (span.Milliseconds > 0)
                {
                    tb.Append('.').Append(span.Milliseconds.ToString("000"));
                }

                return tb.ToString();
            }
        }
    }
}
