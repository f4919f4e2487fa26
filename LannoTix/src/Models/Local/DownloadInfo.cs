/*
 * Tracks one download: its id, temporary and final paths, its status, the total size and the bytes
 * received so far.
 */
using LannoTix.Models.Enums;

namespace LannoTix.Models.Local
{
    public class DownloadInfo
    {
        public int DownloadId { get; set; }
        public string TempPath { get; set; }
        public string FinalPath { get; set; }
        public DownloadStatus DownloadStatus { get; set; }
        public long TotalToDownload { get; set; }
        public long ByteDownloaded { get; set; }
    }
}
