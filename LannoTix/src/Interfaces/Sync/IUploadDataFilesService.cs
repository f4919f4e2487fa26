/*
 * Uploads data files for the IEngine held in Engine. It reports numeric progress, text messages
 * and UploadStatus changes through events, and exposes IsUploading and CurrentProgress as the
 * run's state.
 */
using Mobile.Core.Models.Enums;
using System;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.Sync
{
    public interface IUploadDataFilesService
    {
        event EventHandler<double> UploadProgress;
        event EventHandler<string> UploadMessage;
        event EventHandler<UploadStatus> UploadStatus;

        Task UploadFiles();
        Task RestartUpload();
        IEngine Engine { get; set; }
        bool IsUploading { get; set; }
        double CurrentProgress { get; set; }
    }
}
