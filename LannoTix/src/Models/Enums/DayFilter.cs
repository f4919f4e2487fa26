/*
 * Day choice whose values 0 to 6 follow System.DayOfWeek, Sunday first, plus All as 7.
 */
namespace LannoTix.Models.Enums
{
    public enum DayFilter
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        All = 7
    }
}
