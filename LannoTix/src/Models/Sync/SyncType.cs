/*
 * Kinds of sync run: data, SMS, background data, start, and trace syncs.
 */
namespace LannoTix.Models.Sync
{
    public enum SyncType
    {
        Data,
        Sms,
        BackgroundData,
        Start,
        AppUsageTraceSync,
        SmsTracesSync
    }
}
