/*
 * Text helpers that shorten large numbers to K or M with space-grouped digits and print time spans
 * as hh:mm:ss.
 */
using System;
using System.Globalization;

namespace Assets.Scripts.Utils
{
    internal class FormatingUtils
    {
        public static NumberFormatInfo GroupFormatInfo()
        {
            var nfi = new NumberFormatInfo();
            nfi.NumberGroupSeparator = " ";
            nfi.NumberDecimalDigits = 0;

            return nfi;
        }

        public static string FormatBigNumber(long n, bool up = false)
        {
            // The thresholds are strict: exactly 10000000 falls to the K branch and prints 10
            // 000K. 12345678 prints 12M, or 13M when up is set.
            if (n > 10000000)
            {
                return string.Format("{0}M",
                    (up ? Math.Ceiling(n / 1e6f) : Math.Floor(n / 1e6f)).ToString("n", GroupFormatInfo()));
            }

            if (n > 100000)
            {
                return string.Format("{0}K",
                    (up ? Math.Ceiling(n / 1e3f) : Math.Floor(n / 1e3f)).ToString("n", GroupFormatInfo()));
            }

            return n.ToString();
        }

        public static string FormatTimespan(TimeSpan span)
        {
            // Days are not printed, and Hours runs 0-23, so a span of 26 hours shows as 02:00:00.
            return string.Format("{0}:{1}:{2}", span.Hours.ToString("D2"), span.Minutes.ToString("D2"),
                span.Seconds.ToString("D2"));
        }
    }
}
