/*
 * Formats a millisecond count as a clock string.
 */
using System;

public static class StationTimeUtils
{
    /// <summary>Milliseconds as hh:mm:ss.</summary>
    public static string GetFormattedTimeAsClock(double milliseconds)
    {
        TimeSpan time = TimeSpan.FromMilliseconds(milliseconds);
        // Hours are not wrapped at 24, so 90,000,000 ms gives "25:00:00".
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }
}
