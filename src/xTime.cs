/*
 * Static helpers give the current time as seconds since 1970 or as "yyyy-MM-dd HH:mm:ss" text, and
 * parse that text back.
 */
using System;

namespace AlsaVik
{
    public class xTime
    {
        public static double Now()
        {
            // Subtracts the epoch from the local clock, so the count includes the local UTC
            // offset.
            return (DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        }
        public static double GmtNow()
        {
            return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        }
        public static string Now_ToString()
        {
            return TimeToString(DateTime.Now);
        }
        public static string GmtNow_ToString()
        {
            return TimeToString(DateTime.UtcNow);
        }
        public static string TimeToString(DateTime time)
        {
            // Each field is zero-padded and hours are 24-hour, so month 3 becomes "03" and hour 9
            // becomes "09".
            return time.Year.ToString("d4") + '-' + time.Month.ToString("d2") + '-' + time.Day.ToString("d2") + ' ' + time.Hour.ToString("d2") + ':' + time.Minute.ToString("d2") + ':' + time.Second.ToString("d2");
        }
        public static DateTime TimeFromString(string str_time)
        {
            DateTime dt = new DateTime();
            // Text not in exactly this form leaves dt as DateTime.MinValue instead of throwing.
            DateTime.TryParseExact(str_time, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out dt);
            return dt;
        }
        public static long UnixNow()
        {
            // The cast drops the fractional seconds.
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        }
    }
}
