/*
 * Abstracts the clock, so callers get the current time from whichever implementation supplies it.
 */
using System;

namespace Mobile.Core.Interfaces
{
    public interface IDateTimeService
    {
        /// <summary>Local time.</summary>
        DateTime Now { get; }
        /// <summary>Now with DateTimeKind.Unspecified.</summary>
        DateTime NowUnspecified { get; }
    }
}
