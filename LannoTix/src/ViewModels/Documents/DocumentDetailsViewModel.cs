/*
 * Loads one document by id from the local repository, wraps it in a FileViewModel for binding, and
 * looks up the linked patient when the document carries a positive patient id. Initialize shows
 * the cached copy first, then refreshes the repository and reloads only if the refresh succeeds.
 * Download state comes from two places: the download service's progress list, read whenever the
 * file is set, and the progress notifier event, which clears the busy flag when this document's
 * download ends. Remote deletion asks the document web service first and removes the local copy
 * only after the server reports success.
 */
using System.Threading.Tasks;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;
using LannoTix.Repositories;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Models.Local;
using System.Linq;
using LannoTix.Helpers;

namespace LannoTix.ViewModels.Documents
{
    public class DocumentDetailsViewModel : PageViewModelBase
    {
        private DocumentRepository _documentRepository;
        private IDownloadService _downloadService;
        private IFileService _fileService;
        /// <summary>
        /// Set by Initialize and read by DeleteRemote.
        /// </summary>
        private int _documentId;

        /// <summary>
        /// Each service is resolved from MobileUnity on first access and then cached in its field.
        /// </summary>
        private DocumentRepository DocumentRepository => _documentRepository ?? (_documentRepository = MobileUnity.Resolve<DocumentRepository>());
        private PatientRepository _patientRepository;
        private PatientRepository PatientRepository => _patientRepository ?? (_patientRepository = MobileUnity.Resolve<PatientRepository>());
        private IDownloadService DownloadService => _downloadService ?? (_downloadService = MobileUnity.Resolve<IDownloadService>());
        private IFileService FileService => _fileService ?? (_fileService = MobileUnity.Resolve<IFileService>());

        private FileViewModel _fileViewModel;
        public FileViewModel FileViewModel
        {
            get => _fileViewModel;
            set
            {
                if (Equals(_fileViewModel, value)) return;
                _fileViewModel = value;
                RaisePropertyChanged(nameof(FileViewModel));
            }
        }
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, System.StringComparison.Ordinal)) return;
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        private bool _isPatient;
        public bool IsPatient
        {
            get => _isPatient;
            set
            {
                if (_isPatient == value) return;
                _isPatient = value;
                RaisePropertyChanged(nameof(IsPatient));
            }
        }

        private Patient _patient;
        public Patient Patient
        {
            get => _patient;
            set
            {
                if (Equals(_patient, value)) return;
                _patient = value;
                RaisePropertyChanged(nameof(Patient));
            }
        }

        public DocumentDetailsViewModel()
        {
            // Subscribed at construction; until SetFile has built a FileViewModel, the handler
            // drops every event through its null-conditional id check.
            DownloadProgressNotifier.DownloadProgressEvent += OnDownloadProgressEvent;
        }

        public async Task Initialize(int documentId)
        {
            _documentId = documentId;
            // The first call shows cached data at once; the second rebinds to the refreshed data.
            // A failed refresh leaves the cached view in place.
            await SetFile(documentId);
            if (!(await DocumentRepository.Refresh()).IsSuccess) return;
            await SetFile(documentId);
        }

        private async Task SetFile(int documentId)
        {
            var file = await DocumentRepository.One(documentId);
            // An unknown id leaves every bound property unchanged.
            if (file == null) return;
            FileViewModel = new FileViewModel(file);
            // A null or non-positive PatientId skips this block, so IsPatient and Patient keep
            // their previous values.
            if (file.PatientId is int patientId && patientId > 0)
            {
                IsPatient = true;
                Patient = await PatientRepository.OnePatient(patientId);
            }
            // Falls back to the file name when the view model title is null or empty.
            Title = string.IsNullOrEmpty(FileViewModel.Title) ? file.FileName : FileViewModel.Title;
            // Runs after FileViewModel is replaced, so the busy flag is set on the new instance.
            SetDownloadStatus(file);
        }

        public async Task<bool> DeleteRemote()
        {
            // When the server delete fails, it returns false and leaves the local copy untouched.
            if (!await MobileUnity.Resolve<IDocumentWebService>().Delete(new[] { _documentId })) return false;
            await DeleteLocally();
            return true;
        }

        public Task DeleteLocally() => FileViewModel.DeleteLocal();

        private void OnDownloadProgressEvent(int id, DownloadInfo info)
        {
            // In-progress updates are ignored; only Successful or Failed ends the busy state.
            if (info.DownloadStatus != DownloadStatus.Successful &&
                info.DownloadStatus != DownloadStatus.Failed) return;
            // Events for other documents are dropped by comparing DownloadId with this file's Id.
            if (info.DownloadId != FileViewModel?.File.Id) return;

            // On success the local path is stored before the flag is cleared; on failure only the
            // flag is cleared.
            if (info.DownloadStatus == DownloadStatus.Successful) FileViewModel.SetLocalPath(info.FinalPath);
            FileViewModel.IsWorking = false;
        }

        private void SetDownloadStatus(PhysicianFile file)
        {
            // No entry, or an entry that has already finished, leaves IsWorking as it is.
            var downloadInfo = DownloadService.ProgressList().FirstOrDefault(x => x.DownloadId == file.Id);
            if (downloadInfo == null) return;
            if (downloadInfo.DownloadStatus == DownloadStatus.Successful ||
                downloadInfo.DownloadStatus == DownloadStatus.Failed) return;
            FileViewModel.IsWorking = true;
        }
    }
}
