using System;
using UnityEngine;

public class TimeUtil
{
    public TimeUtil()
    {

    }

    /// <summary>
    /// Formats seconds as mm:ss, as mm:ss.xx with withMS, or as whole rounded seconds with justS.
    /// Minutes wrap at an hour, so 3725.5 gives "02:05".
    /// </summary>
    public static string GetTimeStamp(float t, bool justS = false, bool withMS = false)
    {
        TimeSpan interval = TimeSpan.FromSeconds(t);

        string msStr;
        // Keeps the hundredths of a second: 5 ms gives "00", 123 ms gives "12". A value such
        // as 50 ms gives "05".
        if (interval.Milliseconds.ToString().Length < 2)
        {
            msStr = "00";
        }
        else if (interval.Milliseconds.ToString().Length > 2)
        {
            msStr = interval.Milliseconds.ToString().Substring(0, 2);
        }
        else
        {
            msStr = "0" + interval.Milliseconds.ToString().Substring(0, 1);
        }

        string formatedTime = String.Format("{0:00}:{1:00}", interval.Minutes, interval.Seconds);

        if (justS)
        {
            return Mathf.Round(t).ToString();
        }
        else if (withMS)
        {
            return formatedTime + "." + msStr;
        }
        else
        {
            return formatedTime;
        }
    }

    /// <summary>
    /// The time the server's timestamps are compared against; the client keeps no offset to the
    /// server clock, so this is the device's UTC time.
    /// </summary>
    public static DateTime CurrentServerTime
    {
        get { return DateTime.UtcNow; }
    }

    /// <summary>
    /// Time left until end, never below zero, so a passed moment reads as TimeSpan.Zero.
    /// </summary>
    public static TimeSpan RemainingTime(DateTime end)
    {
        TimeSpan left = end - CurrentServerTime;
        return left < TimeSpan.Zero ? TimeSpan.Zero : left;
    }
}
