/*
 * How often a queue-list reminder repeats, from none up to every six weeks.
 */
namespace LannoTix.Models.Db
{
    public enum QueueListReminderPeriod
    {
        None,
        EveryWeek,
        Every2Weeks,
        Every3Weeks,
        EveryMonth,
        Every6Weeks
    }
}
