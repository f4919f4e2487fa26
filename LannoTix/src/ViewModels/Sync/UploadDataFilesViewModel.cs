/*
 * Mirrors the state of the shared IUploadDataFilesService for binding. The constructor seeds
 * IsUploading and Progress from the service, so a view model created during an upload starts in
 * step. It then subscribes to the service's message, progress and status events. Upload only
 * awaits the service's UploadFiles, and those events carry the state back.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Enums;
using Mobile.Core.RestClients;
using Mobile.Core.RestClients.Mobile.Models;
using Mobile.Core.Services;
using Mobile.Core.ViewModels;
using LannoTix.Interfaces.Sync;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Sync
{
    public class UploadDataFilesViewModel : ViewModelBase
    {
        #region Fields

        private readonly IUploadDataFilesService _service;

        #endregion

        #region Properties

        private bool _isUploading;

        public bool IsUploading
        {
            get => _isUploading;
            set
            {
                if (_isUploading == value)
                    return;

                _isUploading = value;
                RaisePropertyChanged(nameof(IsUploading));
            }
        }

        private string _message;

        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                    return;

                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        private double _progress;

        public double Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                    return;

                _progress = value;
                RaisePropertyChanged(nameof(Progress));
            }
        }

        #endregion

        #region Constructors and Destructors

        public UploadDataFilesViewModel()
        {
            _service = MobileUnity.Resolve<IUploadDataFilesService>();
            IsUploading = _service.IsUploading;
            Progress = _service.CurrentProgress;
            _service.UploadMessage += ServiceOnUploadMessage;
            _service.UploadProgress += ServiceOnUploadProgress;
            _service.UploadStatus += ServiceOnUploadStatus;
        }

        /// <summary>
        /// Each handler switches to the main thread before touching bound properties, since the
        /// service may raise events from a worker thread.
        /// </summary>
        private void ServiceOnUploadProgress(object sender, double e)
        {
            Device.BeginInvokeOnMainThread(() => { Progress = e; });
        }

        private void ServiceOnUploadMessage(object sender, string e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Message = e;
            });
        }

        private void ServiceOnUploadStatus(object sender, UploadStatus e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Success, Aborted and Error end the upload. Any other status, including ones not
                // listed here, counts as still uploading.
                IsUploading = e != UploadStatus.Success && e != UploadStatus.Aborted && e != UploadStatus.Error;
            });
        }

        #endregion

        #region Public members

        /// <summary>
        /// Progress, messages and status arrive through the events, not from the result of this
        /// call.
        /// </summary>
        public async Task Upload()
        {
            await _service.UploadFiles();
        }

        #endregion
    }

}
