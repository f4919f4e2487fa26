/*
 * Lists documents for one patient when the patient id is positive, otherwise the user's own, with
 * each document wrapped in a FileViewModel. Initialize sets the title, shows cached documents,
 * then refreshes the repository and, if the refresh succeeds, reloads from the cache on the main
 * thread. Every list change passes through SetDocuments. It sorts by the key saved in
 * UserSettings, fills each item's Information line to match that sort, and marks items with a
 * pending download as busy. Download completions arrive through the progress notifier. Selection
 * mode and both kinds of deletion act on the items flagged IsSelected.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using LannoTix.Helpers;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;
using LannoTix.Repositories;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Linq;
using LannoTix.Interfaces;

namespace LannoTix.ViewModels.Documents
{
    public class DocumentsViewModel : PageViewModelBase
    {
        /// <summary>
        /// Replaced as a whole by SetDocuments with a sorted array, so the item order always
        /// follows the sort that was current at that time.
        /// </summary>
        private IList<FileViewModel> _documents;
        public IList<FileViewModel> Documents
        {
            get => _documents;
            set
            {
                if (Equals(Documents, value)) return;
                _documents = value;
                RaisePropertyChanged(nameof(Documents));
            }
        }

        private bool _isWorking;
        public bool IsWorking
        {
            get => _isWorking;
            set
            {
                if (_isWorking == value) return;
                _isWorking = value;
                RaisePropertyChanged(nameof(IsWorking));
            }
        }

        private bool _isSelecting;
        public bool IsSelecting
        {
            get => _isSelecting;
            set
            {
                if (_isSelecting == value) return;
                _isSelecting = value;
                RaisePropertyChanged(nameof(IsSelecting));
            }
        }

        /// <summary>
        /// A new Command is built on every read. It reruns the full Initialize with the last
        /// patient id, so the cache load and the refresh both happen again.
        /// </summary>
        public ICommand RefreshCommand =>
            new Command(async () => { await Initialize(_patientId); });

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

        private IDownloadService _downloadService;
        private IDownloadService DownloadService => _downloadService ?? (_downloadService = MobileUnity.Resolve<IDownloadService>());

        private IFileService _fileService;
        private IFileService FileService => _fileService ?? (_fileService = MobileUnity.Resolve<IFileService>());

        private PickerViewModel<FileSort> _sortPicker;
        public PickerViewModel<FileSort> SortPicker
        {
            get => _sortPicker;
            set
            {
                if (Equals(SortPicker, value)) return;
                _sortPicker = value;
                // IsFilterDesc is derived from SortPicker, so it is notified here too.
                RaisePropertyChanged(nameof(IsFilterDesc));
                RaisePropertyChanged(nameof(SortPicker));
            }
        }

        /// <summary>
        /// True only for the four descending keys; for example, SizeDesc gives true, while Size or
        /// Type gives false.
        /// </summary>
        public bool IsFilterDesc => _descSort.Contains(SortPicker.SelectedKey);

        /// <summary>
        /// Type has no descending variant, so it never counts as descending.
        /// </summary>
        private readonly IReadOnlyList<FileSort> _descSort = new List<FileSort>{FileSort.DateDesc, FileSort.FileNameDesc, FileSort.SizeDesc, FileSort.TitleDesc};

        public DocumentsViewModel()
        {
            var sort = UserSettings.Current.MyDocumentsSort;
            SortPicker = new PickerViewModel<FileSort>
            {
                Title = "Trier les documents",
                Items = new List<PickerItem<FileSort>>
                {
                    new PickerItem<FileSort>(FileSort.Date, "Date"),
                    new PickerItem<FileSort>(FileSort.DateDesc, "Date décroissante"),
                    new PickerItem<FileSort>(FileSort.Title, "Titre"),
                    new PickerItem<FileSort>(FileSort.TitleDesc, "Titre décroissant"),
                    new PickerItem<FileSort>(FileSort.Size, "Taille"),
                    new PickerItem<FileSort>(FileSort.SizeDesc, "Taille décroissante"),
                    new PickerItem<FileSort>(FileSort.FileName, "Nom"),
                    new PickerItem<FileSort>(FileSort.FileNameDesc, "Nom décroissant"),
                    new PickerItem<FileSort>(FileSort.Type, "Type")
                },
                SelectedKey = sort
            };
            SortPicker.Selected += SortDocumentsEvent;
            SortPicker.SelectedKey = UserSettings.Current.MyDocumentsSort;
            SortPicker.SetText();

            DownloadProgressNotifier.DownloadProgressEvent += OnDownloadProgressEvent;
        }
        public async Task DownloadAll()
        {
            // The flag blocks a second concurrent run and tells OnDownloadProgressEvent to skip
            // its per-item refresh on failure.
            if (_isDownloadingAll) return;
            _isDownloadingAll = true;
            var tasks = new List<Task<bool>>();
            foreach (var doc in Documents)
            {
                // Items already downloading are skipped. Items that already have a local file are
                // updated one after another, and the rest start downloading without being awaited
                // here.
                if (doc.IsWorking) continue;
                if (doc.TryGetLocalPath(out var localPath))
                {
                    await doc.UpdateLocal(localPath);
                    continue;
                }
                Task<bool> task = doc.Download();
                tasks.Add(task);
            }

            // After every download finishes, a single refresh runs when any of them returned false
            // and the device is online. The flag is cleared only after that.
            var results = await Task.WhenAll(tasks);
            if (results.Any(x => !x) && MobileUnity.Resolve<IConnectivity>().IsConnected) await RefreshAsync();
            _isDownloadingAll = false;
        }

        private bool _isDownloadingAll;
        private int _patientId;

        public async Task Initialize(int patientId)
        {
            // Stored so that RefreshCommand and later cache reloads use the same scope.
            _patientId = patientId;
            try
            {
                IsWorking = true;

                if (patientId > 0)
                {
                    Patient patient = await MobileUnity.Resolve<PatientRepository>().OnePatient(patientId);
                    // Falls back to "Documents" when the patient is not found or has no full name.
                    Title = patient?.FullName ?? "Documents";
                }
                else Title = "Mes Documents";

                await InitializeAsync();
            }
            finally
            {
                // The finally block clears the busy flag even when loading throws.
                IsWorking = false;
            }
        }

        private async Task InitializeAsync()
        {
            await SetDocumentFromCache();
            await RefreshAsync();
        }

        private async Task SetDocumentFromCache()
        {
            var documentRepository = MobileUnity.Resolve<DocumentRepository>();
            List<FileViewModel> documents;
            // A positive id loads that patient's documents; zero or a negative id loads the user's
            // own.
            if (_patientId > 0)
            {
                documents = (await documentRepository.AllForPatient(_patientId)).Select(x => new FileViewModel(x))
                    .ToList();
            }
            else
            {
                documents = (await documentRepository.AllMine()).Select(x => new FileViewModel(x)).ToList();
            }

            SetDocuments(documents);
        }

        private void SortDocuments()
        {
            // The key is saved before resorting, because SortDocuments(docs) reads UserSettings
            // rather than the picker.
            UserSettings.Current.MyDocumentsSort = SortPicker.SelectedKey;
            UserSettings.Current.Save();
            // Resorts the current items in place; this also rewrites their Information line for
            // the new sort.
            SetDocuments(Documents);
        }

        private void SetDocuments(IEnumerable<FileViewModel> docs)
        {
            // ToArray evaluates the ordering once, so Documents holds a fixed snapshot rather than
            // a query that is sorted again on each enumeration.
            Documents = SortDocuments(docs).ToArray();
            // Finished downloads are skipped, and entries for documents not in the list find no
            // match and are ignored.
            foreach (var info in DownloadService.ProgressList())
            {
                if (info.DownloadStatus == DownloadStatus.Successful ||
                    info.DownloadStatus == DownloadStatus.Failed) continue;
                var fileViewModel = Documents.FirstOrDefault(x => x.File.Id == info.DownloadId);
                if (fileViewModel != null) fileViewModel.IsWorking = true;
                
            }
        }

        /// <summary>
        /// The handler is async void because it is an event handler. Its UI changes are posted to
        /// the main thread.
        /// </summary>
        private async void OnDownloadProgressEvent(int id, DownloadInfo info)
        {
            if (info.DownloadStatus != DownloadStatus.Successful &&
                info.DownloadStatus != DownloadStatus.Failed) return;

            var fileViewModel = Documents.FirstOrDefault(x => x.File.Id == info.DownloadId);
            if (fileViewModel == null) return;
            if (info.DownloadStatus == DownloadStatus.Successful)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    fileViewModel.SetLocalPath(info.FinalPath);
                });
            }
            else if (!_isDownloadingAll && MobileUnity.Resolve<IConnectivity>().IsConnected)
            {
                await RefreshAsync();
            }
            // Cleared for both outcomes; in the failure case this happens after the awaited
            // refresh.
            Device.BeginInvokeOnMainThread(() =>
            {
                fileViewModel.IsWorking = false;
            });
        }

        private void SortDocumentsEvent(object sender, System.EventArgs eventArgs)
        {
            // The selected key changed, so the derived descending flag is notified before
            // resorting.
            RaisePropertyChanged(nameof(IsFilterDesc));
            SortDocuments();
        }

        private IEnumerable<FileViewModel> SortDocuments(IEnumerable<FileViewModel> docs)
        {
            // Switches on the saved setting, not on the picker's key.
            switch (UserSettings.Current.MyDocumentsSort)
            {
                case FileSort.Date:
                    // Information is written eagerly to every item; the ordering itself is
                    // returned unevaluated.
                    SetCreationDateInformation(docs);
                    return docs.OrderBy(x => x.File.CreationDate);
                case FileSort.DateDesc:
                    SetCreationDateInformation(docs);
                    return docs.OrderByDescending(x => x.File.CreationDate);
                case FileSort.Title:
                    docs.ForEach(x => x.Information = x.File.Note);
                    // Equal titles are ordered by file name, so two "Scan" items place "a.pdf"
                    // before "b.pdf".
                    return docs.OrderBy(x => x.Title).ThenBy(x => x.File.FileName);
                case FileSort.TitleDesc:
                    docs.ForEach(x => x.Information = x.File.Note);
                    return docs.OrderByDescending(x => x.Title).ThenByDescending(x => x.File.FileName);
                case FileSort.Size:
                    // The Information line shows the size as formatted by ToFileSize.
                    docs.ForEach(x => x.Information = x.File.Size.ToFileSize(1));
                    return docs.OrderBy(x => x.File.Size);
                case FileSort.SizeDesc:
                    docs.ForEach(x => x.Information = x.File.Size.ToFileSize(1));
                    return docs.OrderByDescending(x => x.File.Size);
                case FileSort.FileName:
                    docs.ForEach(x => x.Information = x.File.Note);
                    return docs.OrderBy(x => x.File.FileName);
                case FileSort.FileNameDesc:
                    docs.ForEach(x => x.Information = x.File.Note);
                    return docs.OrderByDescending(x => x.File.FileName);
                case FileSort.Type:
                    docs.ForEach(x => x.Information = x.File.Note);
                    // Items are grouped by file type, then ordered by title, then by file name.
                    return docs.OrderBy(x => x.File.FileType).ThenBy(x => x.Title).ThenBy(x => x.File.FileName);
                default:
                    // An unrecognised key keeps the incoming order and leaves Information
                    // untouched.
                    return docs;
            }
        }

        private static void SetCreationDateInformation(IEnumerable<FileViewModel> docs)
        {
            // The current year comes from IDateTimeService, so every date is compared against the
            // same year.
            var year = MobileUnity.Resolve<IDateTimeService>().Now.Year;

            foreach (var doc in docs)
            {
                // Dates in the current year omit the year and use the short day and month names;
                // dates in any other year show the full month name and the year.
                doc.Information = doc.File.CreationDate.Year == year
                    ? doc.File.CreationDate.ToString("ddd d MMM à HH:mm", CultureInfoExtension.DateTimeUpperCase)
                    : doc.File.CreationDate.ToString("dd MMMM yyyy à HH:mm", CultureInfoExtension.DateTimeUpperCase);
            }
        }


        private async Task RefreshAsync()
        {
            // A failed refresh leaves the displayed list unchanged.
            if (!(await MobileUnity.Resolve<DocumentRepository>().Refresh()).IsSuccess) return;

            // The cache reload is posted to the main thread and not awaited, so RefreshAsync can
            // return before the list is rebuilt.
            App.InvokeOnMainThread(async () => {
                await SetDocumentFromCache();
            });
        }

        public void UpdateSelection()
        {
            // Selection mode starts when a selected item is not yet in selecting mode. It ends
            // when every item is unselected but still shows selecting mode, for example after the
            // last checked item is unchecked.
            if (Documents.Any(x => x.IsSelected && !x.IsSelecting))
            {
                Documents.ForEach(x => x.IsSelecting = true);
                IsSelecting = true;
            }
            else if (Documents.All(x => !x.IsSelected && x.IsSelecting))
            {
                CancelSelection();
            }
        }

        public async Task DeleteRemote()
        {
            var ids = Documents.Where(x => x.IsSelected).Select(x => x.File.Id).ToArray();
            // Local copies are deleted only if the server accepts the delete; the refresh runs
            // either way.
            if (await MobileUnity.Resolve<IDocumentWebService>().Delete(ids))
            {
                await DeleteLocally();
            }
            await RefreshAsync();
        }

        public async Task DeleteLocally()
        {
            foreach (var item in Documents.Where(x => x.IsSelected))
            {
                await item.DeleteLocal();
            }

            // Selection is cleared after the local files are removed.
            CancelSelection();
        }

        public void CancelSelection()
        {
            // The chained assignment sets IsSelected to false, and that result sets IsSelecting to
            // false.
            Documents.ForEach(x => x.IsSelecting = x.IsSelected = false);
            IsSelecting = false;
        }
    }
}
