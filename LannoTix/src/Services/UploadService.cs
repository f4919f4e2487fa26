/*
 * Manages the queue of files waiting to upload and exposes its state for binding. Initialize loads
 * the persisted queue, drops entries already sent and starts the upload loop. UploadFiles sends
 * pending files one at a time and saves each outcome through UploadRepository. Retry resets failed
 * files to NotInitialize so the loop picks them up again. IsUploading, CanClean and CanSendAll
 * raise change notifications only when their value actually changes.
 */
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;
using LannoTix.Interfaces.WebServices;
using LannoTix.Repositories;
using LannoTix.ViewModels.Documents;
using Plugin.Connectivity.Abstractions;
using System.Collections.ObjectModel;

namespace LannoTix.Services
{
    public class UploadService : ViewModels.PageViewModelBase
    {
        private IFileService _fileService;
        private IConnectivity _connectivityService;
        private bool _isUploading;
        private bool _canSendAll;
        private bool _canClean;

        /// <summary>
        /// This static flag is set after each upload attempt that reaches the web service, whatever
        /// its outcome, and nothing here resets it.
        /// </summary>
        public static bool HasNewUpload { get; set; }
        public ObservableCollection<UploadFileViewModel> Queue { get; } = new ObservableCollection<UploadFileViewModel>();
        /// <summary>
        /// These statuses count as still sendable for CanSendAll. NotInitialize is included, so
        /// files left pending after an offline return keep it true.
        /// </summary>
        private readonly UploadStatus[] _statusToSend = { UploadStatus.NotInitialize, UploadStatus.ErrorDuringSend, UploadStatus.Error };
        
        public bool IsUploading
        {
            get { return _isUploading; }
            private set
            {
                if (_isUploading == value) return;
                _isUploading = value;
                RaisePropertyChanged();
            }
        }
        
        public bool CanSendAll
        {
            get { return _canSendAll; }
            set
            {
                if (_canSendAll == value) return;
                _canSendAll = value;
                RaisePropertyChanged();
            }
        }
        
        public bool CanClean
        {
            get { return _canClean; }
            set
            {
                if (_canClean == value) return;
                _canClean = value;
                RaisePropertyChanged();
            }
        }

        public bool HasElem => Queue.Any();

        /// <summary>
        /// Both services are resolved on first use and then reused.
        /// </summary>
        private IFileService FileService => _fileService ?? (_fileService = MobileUnity.Resolve<IFileService>());
        private IConnectivity ConnectivityService => _connectivityService ?? (_connectivityService = MobileUnity.Resolve<IConnectivity>());

        public async Task Initialize()
        {
            var elements = await MobileUnity.Resolve<UploadRepository>().QueueList();
            foreach (var uploadFileModel in elements)
            {
                // Files already in the queue are skipped by Id, so calling Initialize again adds
                // only new records.
                if (Queue.Any(x => x.UploadFile.Id == uploadFileModel.Id)) continue;
                Queue.Add(new UploadFileViewModel(uploadFileModel));
            }
            Clean();

            RaisePropertyChanged(() => HasElem);
            await UploadFiles();
        }

        private async Task UploadFiles()
        {
            // Only one upload loop runs at a time; a second call returns at once, before the
            // finally block, and leaves the first loop to handle the queue.
            if (IsUploading) return;
            IsUploading = true;

            try
            {
                // Offline returns still run the finally block, so the flags reflect the untouched
                // queue.
                if (!ConnectivityService.IsConnected) return;

                while (true)
                {
                    // The loop exits once no item's UploadFile status is NotInitialize. The queue
                    // is re-read on each pass, so files reset by Retry while the loop runs are
                    // picked up by it.
                    if (Queue.All(x => x.UploadFile.UploadStatus != UploadStatus.NotInitialize)) return;

                    var documentService = MobileUnity.Resolve<IDocumentWebService>();
                    var fileViewModel = Queue.First(x => x.UploadFile.UploadStatus == UploadStatus.NotInitialize);
                    fileViewModel.UploadStatus = UploadStatus.Sending;

                    // A missing local file is marked failed without calling the service or
                    // updating the repository, and the loop moves on.
                    if (!FileService.FileExists(fileViewModel.LocalPath))
                    {
                        fileViewModel.UploadStatus = UploadStatus.ErrorDuringSend;

                        continue;
                    }

                    var uploadResult = await documentService.Upload(fileViewModel);

                    var uploadedFile = fileViewModel.UploadFile;
                    // Success is read from the service's IsSuccess after the call, not from the
                    // returned result.
                    if (documentService.IsSuccess)
                    {
                        fileViewModel.UploadStatus = UploadStatus.Sent;

                        uploadedFile.RemoteId = uploadResult.Id;
                        uploadedFile.LocalSize = FileService.GetFileSize(uploadedFile.LocalPath);
                    }
                    else
                    {
                        fileViewModel.UploadStatus = UploadStatus.ErrorDuringSend;
                    }

                    // The model is saved after both success and failure.
                    await MobileUnity.Resolve<UploadRepository>().Update(uploadedFile);

                    HasNewUpload = true;
                }
            }
            finally
            {
                CanClean = Queue.Any(x => x.UploadStatus == UploadStatus.Sent);
                CanSendAll = Queue.Any(x => _statusToSend.Contains(x.UploadStatus));

                IsUploading = false;
            }
        }

        public void Clean()
        {
            // ToArray takes a snapshot of the matches, so items can be removed from the
            // ObservableCollection without changing the sequence being enumerated.
            foreach (var fileViewModel in Queue.Where(x => x.UploadStatus == UploadStatus.Sent).ToArray())
            {
                Queue.Remove(fileViewModel);
            }
            RaisePropertyChanged(() => HasElem);
            CanClean = false;
        }

        public async Task Retry()
        {
            // All failed files are reset and saved before one upload pass. If a loop is already
            // running, UploadFiles returns at once and that loop sends them.
            var errorFiles = Queue.Where(x => x.UploadStatus == UploadStatus.ErrorDuringSend || x.UploadStatus == UploadStatus.Error).ToArray();
            foreach (var fileViewModel in errorFiles)
            {
                await ResetFile(fileViewModel);
            }

            await UploadFiles();
        }

        public async Task Retry(UploadFileViewModel uploadFileViewModel)
        {
            await ResetFile(uploadFileViewModel);
            await UploadFiles();
        }

        private static async Task ResetFile(UploadFileViewModel uploadFileViewModel)
        {
            // Both the view model and its model are reset, because the loop selects files by the
            // model's status.
            uploadFileViewModel.UploadStatus = uploadFileViewModel.UploadFile.UploadStatus = UploadStatus.NotInitialize;
            uploadFileViewModel.Progress = 0;
            await MobileUnity.Resolve<UploadRepository>().Update(uploadFileViewModel.UploadFile);
        }
    }
}
