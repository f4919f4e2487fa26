/*
 * Download states with values 1 to 16, so the default 0 matches no member.
 */
namespace LannoTix.Models.Local
{
    public enum DownloadStatus
    {
        Pending = 1,
        Running = 2,
        Paused = 4,
        Successful = 8,
        Failed = 16
    }
}
