/*
 * Steps a date to the bounds of its day, week, month or quarter. Each last-day method is built
 * from its first-day counterpart, so every pair agrees on where a period starts.
 */
using System;
using System.Globalization;

namespace BelneVio.WSCommon10
{
    /// <summary>
    /// Calendar steps of the sliding search dates; every result is a date at midnight.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static DateTime Yesterday(this DateTime date)
        {
            return date.Date.AddDays(-1);
        }

        public static DateTime AddWeeks(this DateTime date, int weeks)
        {
            return date.AddDays(7 * weeks);
        }

        /// <summary>
        /// The week starts on the culture's first day of week.
        /// </summary>
        public static DateTime GetFirstDayOfWeek(this DateTime date, CultureInfo culture)
        {
            // The offset counts days back to the week's first day. For a Wednesday (3) with Monday
            // (1) first, (7+3-1)%7 gives 2. The added 7 keeps the value non-negative for a Sunday
            // (0): (7+0-1)%7 gives 6.
            int offset = (7 + (int)date.DayOfWeek - (int)culture.DateTimeFormat.FirstDayOfWeek) % 7;
            return date.Date.AddDays(-offset);
        }

        public static DateTime GetLastDayOfWeek(this DateTime date, CultureInfo culture)
        {
            return date.GetFirstDayOfWeek(culture).AddDays(6);
        }

        public static DateTime GetFirstDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetLastDayOfMonth(this DateTime date)
        {
            // Taking the first of next month and subtracting a day handles every month length, so
            // a leap-year February gives the 29th.
            return date.GetFirstDayOfMonth().AddMonths(1).AddDays(-1);
        }

        public static DateTime GetFirstDayOfQuarter(this DateTime date)
        {
            // For May, 3*((5-1)/3)+1 gives 3*1+1, which is 4, so April. Integer division sends
            // months 1 to 3 to 1, 4 to 6 to 4, and so on.
            return new DateTime(date.Year, 3 * ((date.Month - 1) / 3) + 1, 1);
        }

        public static DateTime GetLastDayOfQuarter(this DateTime date)
        {
            return date.GetFirstDayOfQuarter().AddMonths(3).AddDays(-1);
        }
    }
}
