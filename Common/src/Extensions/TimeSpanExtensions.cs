/*
 * Formats a TimeSpan as hh:mm:ss with hours taken from TotalHours, so 26 h 3 min 4.9 s gives
 * 26:03:04 and the seconds are truncated.
 */
namespace Common.Extensions
{
    using System;

    public static class TimeSpanExtensions
    {
        public static string ToElapsedTimeFormat(this TimeSpan timeElapsed)
        {
            string hours = Convert.ToInt32(Math.Floor(timeElapsed.TotalHours)).ToString("D2");
            string minutes = timeElapsed.Minutes.ToString("D2");
            string seconds = timeElapsed.Seconds.ToString("D2");

            return string.Format("{0}:{1}:{2}", hours, minutes, seconds);
        }
    }
}
