/*
 * Download state of a file: not downloaded, downloading, downloaded, or failed.
 */
namespace LannoTix.Models.Enums
{
    public enum FileStatus
    {
        NotDownloaded,
        Downloading,
        Downloaded,
        DownloadFailed
    }
}
