/*
 * Repeat interval of 1, 2 or 3 weeks; each Description attribute holds the French display label.
 */
using System.ComponentModel;

namespace LannoTix.Models.Api
{
    public enum AssignPeriod
    {
        [Description("Toutes les semaines")]
        EveryWeek,
        [Description("Toutes les 2 semaines")]
        Every2Weeks,
        [Description("Toutes les 3 semaines")]
        Every3Weeks
    }
}
