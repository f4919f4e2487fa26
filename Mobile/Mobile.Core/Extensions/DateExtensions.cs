using System;

namespace Mobile.Core.Extensions
{
    public static class DateExtensions
    {
        /// <summary>The date (no time) of the week's first day, on or before date.</summary>
        public static DateTime StartOfWeek(this DateTime date, DayOfWeek firstDay)
        {
            var diff = (7 + (date.DayOfWeek - firstDay)) % 7;
            return date.AddDays(-diff).Date;
        }

        public static DateTime ToUnspecified(this DateTime date)
        {
            return DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
        }
    }
}
