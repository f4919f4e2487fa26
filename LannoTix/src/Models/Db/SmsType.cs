/*
 * Kinds of SMS sending: reminder, by day, to all patients, or summary.
 */
namespace LannoTix.Models.Db
{
    public enum SmsType
    {
        Reminder,
        ByDay,
        AllPatients,
        Summary
    }
}
