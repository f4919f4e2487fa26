/*
 * Wraps one upload record for a list of uploads, showing its title, progress and status. Status
 * changes are written through to the record. Progress and status updates may come from another
 * thread; they are handed to the main thread, and progress updates are throttled to at most one
 * every 500 ms, except at 100.
 */
using System;
using System.Threading;
using LannoTix.Models.Db;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Documents
{
    public class UploadFileViewModel : ViewModelBase, IProgessable
    {
        private UploadStatus _uploadStatus;

        private DateTime _lastProgressUpdate;

        public UploadFileViewModel(UploadFile model)
        {
            UploadFile = model;

            // An empty title falls back to the file name.
            Title = !string.IsNullOrEmpty(model.Title) ? model.Title : model.FileName;
            LocalPath = model.LocalPath;
            UploadStatus = model.UploadStatus;
        }

        public UploadFile UploadFile { get; }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged();
            }
        }

        private int _progress;
        public int Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                    return;

                _progress = value;
                RaisePropertyChanged(nameof(CorrectedProgress));
                RaisePropertyChanged();
            }
        }

        public bool CanRetry => UploadStatus == UploadStatus.Canceled || UploadStatus == UploadStatus.WaitingForNetwork;

        /// <summary>
        /// Outside Uploading and Canceled, one point is taken off and floored at zero: Progress 100
        /// shows 99 while Pending, and Progress 0 stays 0.
        /// </summary>
        public int CorrectedProgress => UploadStatus == UploadStatus.Uploading || UploadStatus == UploadStatus.Canceled ? Progress : Math.Max(0, Progress - 1);

        private string _localPath;
        public string LocalPath
        {
            get => _localPath;
            set
            {
                if (string.Equals(_localPath, value, StringComparison.Ordinal))
                    return;

                _localPath = value;
                RaisePropertyChanged();
            }
        }

        public UploadStatus UploadStatus
        {
            get => _uploadStatus;
            set
            {
                if (_uploadStatus == value)
                    return;

                _uploadStatus = value;

                // CanRetry and CorrectedProgress both derive from the status, so they are raised
                // along with it.
                RaisePropertyChanged(nameof(CanRetry));
                RaisePropertyChanged(nameof(CorrectedProgress));
                RaisePropertyChanged();

                // Keeps the wrapped record in step with what the list shows.
                UploadFile.UploadStatus = value;
            }
        }

        public CancellationToken CancellationToken { get; }

        public void SetProgress(int progress)
        {
            // The first call always passes because the last update time starts at
            // DateTime.MinValue. Example: after an update at time t, 40 arriving at t+200 ms is
            // dropped, but 100 at the same moment is applied. A value equal to the current
            // Progress is dropped in both cases.
            if ((_lastProgressUpdate.AddMilliseconds(500) >= DateTime.Now && progress < 100) || progress == Progress)
                return;

            _lastProgressUpdate = DateTime.Now;
            // The time is stamped here, but Progress changes later on the main thread, so a call
            // in between still compares against the old value.
            Device.BeginInvokeOnMainThread(() => Progress = progress);
        }

        public void SetDownloadState(UploadStatus state)
        {
            Device.BeginInvokeOnMainThread(() => UploadStatus = state);
        }
    }
}
