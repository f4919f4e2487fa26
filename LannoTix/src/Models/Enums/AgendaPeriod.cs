/*
 * Agenda span: open week, day, full week, or six-day week.
 */
namespace LannoTix.Models.Enums
{
    public enum AgendaPeriod
    {
        OpenWeek,
        Day,
        Week,
        Week6Days
    }
}
