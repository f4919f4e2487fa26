/*
 * Describes a named holiday on a date for a region. A new instance starts with Date set to today,
 * with the time removed, taken from the IDateTimeService that MobileUnity resolves.
 */
using System;
using LannoTix.Models.Api;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

namespace LannoTix.Models
{
    public class Holiday
    {
        public Holiday()
        {
            Date = MobileUnity.Resolve<IDateTimeService>().Now.Date;
        }
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public HolidayRegion Region { get; set; }
    }
}
