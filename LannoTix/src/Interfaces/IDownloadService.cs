/*
 * Download contract: starts a download by id, URL, path and file name, and reports progress
 * entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoTix.Models.Local;

namespace LannoTix.Interfaces
{
  public interface IDownloadService
  {
    Task<bool> Download(int downloadId, string url, string path, string filename);
    IEnumerable<DownloadInfo> ProgressList();
  }
}
