using System;

namespace WelveRex.Mobile.Fensatro.Tools
{
    public static class DateTools
    {
        /// <summary>
        /// The first day of the date's week, at midnight, for a week starting on firstDay.
        /// </summary>
        public static DateTime GetWeekBeginning(DateTime date, DayOfWeek firstDay)
        {
            int offset = ((int)date.DayOfWeek - (int)firstDay + 7) % 7;
            return date.Date.AddDays(-offset);
        }

        /// <summary>
        /// The last day of the date's week, at midnight.
        /// </summary>
        public static DateTime GetWeekEnd(DateTime date, DayOfWeek firstDay)
        {
            return GetWeekBeginning(date, firstDay).AddDays(6);
        }

        public static DateTime GoToPreviousWeek(DateTime date)
        {
            return date.AddDays(-7);
        }

        public static DateTime GoToNextWeek(DateTime date)
        {
            return date.AddDays(7);
        }
    }
}
