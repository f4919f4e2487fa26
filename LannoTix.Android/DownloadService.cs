/*
 * Streams a URL's body into "<path>.part" and moves it over path once the whole body has been
 * read, so a half-written file is never left at path. Each id gets one DownloadInfo that is
 * changed in place and reported at every stage: Pending, then Running after each chunk, then
 * Successful or Failed. ProgressList hands out those same objects.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Models.Local;

namespace LannoTix.Droid
{
    /// <summary>
    /// Downloads a document into a temporary file beside its place, then moves it there. Each step of its progress
    /// is told through DownloadProgressNotifier and kept for ProgressList.
    /// </summary>
    public class DownloadService : IDownloadService
    {
        /// <summary>
        /// One client is shared by every instance and every download.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        /// <summary>
        /// Keyed by downloadId. A new download whose id is already in use replaces the earlier
        /// entry.
        /// </summary>
        private readonly ConcurrentDictionary<int, DownloadInfo> _downloads = new ConcurrentDictionary<int, DownloadInfo>();

        /// <summary>
        /// ToList takes a copy, so downloads added while the caller enumerates do not disturb the
        /// enumeration.
        /// </summary>
        public IEnumerable<DownloadInfo> ProgressList() => _downloads.Values.ToList();

        public async Task<bool> Download(int downloadId, string url, string path, string filename)
        {
            var info = _downloads[downloadId] = new DownloadInfo { DownloadId = downloadId, TempPath = path + ".part", FinalPath = path };
            Report(info, DownloadStatus.Pending);
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is read
                // chunk by chunk below instead of being buffered whole.
                using (var response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    // -1 marks a response that has no Content-Length.
                    info.TotalToDownload = response.Content.Headers.ContentLength ?? -1;
                    using (var source = await response.Content.ReadAsStreamAsync())
                    using (var target = File.Create(info.TempPath))
                    {
                        var buffer = new byte[81920];
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, read);
                            info.ByteDownloaded += read;
                            Report(info, DownloadStatus.Running);
                        }
                    }
                }
                // Overwrites any file already at path.
                File.Move(info.TempPath, path, true);
                Report(info, DownloadStatus.Successful);
                return true;
            }
            catch (System.Exception e) when (e is HttpRequestException || e is IOException)
            {
                // EnsureSuccessStatusCode throws HttpRequestException for a non-success status, so
                // that case also ends here. File.Delete does nothing if the partial file was never
                // created.
                File.Delete(info.TempPath);
                Report(info, DownloadStatus.Failed);
                return false;
            }
        }

        private static void Report(DownloadInfo info, DownloadStatus status)
        {
            info.DownloadStatus = status;
            DownloadProgressNotifier.RaiseDownloadProgressEvent(info.DownloadId, info);
        }
    }
}
