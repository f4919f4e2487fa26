/*
 * Supplies the current local time, also as an unspecified-kind value without time-zone marking.
 */
using System;
using Mobile.Core.Interfaces;

namespace Mobile.Core.Services
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime Now => DateTime.Now;

        public DateTime NowUnspecified => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
    }
}
