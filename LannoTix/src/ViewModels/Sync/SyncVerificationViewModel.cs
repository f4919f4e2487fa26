/*
 * Drives a setup check that finds the practice software through IBridgeService, tests whether
 * patient data can be read, and reports driver and error state to the view. Initialize does the
 * probing on a worker thread and stores the results in private staging fields. Once back from
 * Task.Run, it copies them into the bound properties. When drivers are missing, InstallDriver
 * starts a download and hooks the service's progress and completion events; on completion they are
 * unhooked and the retry callback given to the constructor runs. An UploadDataFilesViewModel is
 * resolved alongside, so the view can offer data upload when reading fails.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Helpers;
using LannoTix.Interfaces.Sync;
using LannoTix.Models.Bridge;
using LannoTix.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Services;
using Mobile.Forms.Core;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Sync
{
    public class SyncVerificationViewModel : ViewModelBase
    {
        /// <summary>
        /// Staging values written inside Task.Run in Initialize and copied into the matching
        /// properties afterwards. They are not reset between runs, so a branch that does not assign
        /// one keeps the previous run's value.
        /// </summary>
        private bool _hasDriver;
        private bool _canReadData;
        private bool _hasOledbDrivers;
        private bool _hasOdbcDrivers;
        private string _error;
        /// <summary>
        /// Callback supplied by the owner. Retry invokes it, and so does the handler that runs
        /// after a driver download completes.
        /// </summary>
        private readonly Func<Task> _retryAction;
        /// <summary>
        /// The detected source software. It is kept across runs and used after the worker task to
        /// pick the message and the Vega-only install prompt.
        /// </summary>
        private SoftwareSource _softwareSource;

        #region Properties

        private bool _driverInstalled;

        public bool HasDriver
        {
            get => _driverInstalled;
            set
            {
                if (_driverInstalled == value)
                    return;

                _driverInstalled = value;
                RaisePropertyChanged(nameof(HasDriver));
            }
        }

        private bool _dataReadable;

        public bool CanReadData
        {
            get => _dataReadable;
            set
            {
                if (_dataReadable == value)
                    return;

                _dataReadable = value;
                RaisePropertyChanged(nameof(CanReadData));
            }
        }

        private bool _showDownloadButton;

        public bool ShowDownloadButton
        {
            get => _showDownloadButton;
            set
            {
                if (_showDownloadButton == value)
                    return;

                _showDownloadButton = value;
                RaisePropertyChanged(nameof(ShowDownloadButton));
            }
        }

        private bool _showUploadButton;

        public bool ShowUploadButton
        {
            get => _showUploadButton;
            set
            {
                if (_showUploadButton == value)
                    return;

                _showUploadButton = value;
                RaisePropertyChanged(nameof(ShowUploadButton));
            }
        }

        private bool _isSuccess;

        public bool IsSuccess
        {
            get => _isSuccess;
            set
            {
                if (_isSuccess == value)
                    return;

                _isSuccess = value;
                RaisePropertyChanged(nameof(IsSuccess));
            }
        }

        private bool _isDownloading;

        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                if (_isDownloading == value)
                    return;

                _isDownloading = value;
                RaisePropertyChanged(nameof(IsDownloading));
            }
        }

        private double _downloadProgress;

        public double DownloadProgess
        {
            get => _downloadProgress;
            set
            {
                if (_downloadProgress == value)
                    return;

                _downloadProgress = value;
                RaisePropertyChanged(nameof(DownloadProgess));
            }
        }

        private int _progessPrecent;

        /// <summary>
        /// Whole-number percentage, derived from the progress fraction in
        /// BridgeServiceOnDownloadProgress.
        /// </summary>
        public int DownloadProgessPercent
        {
            get => _progessPrecent;
            set
            {
                if (_progessPrecent == value)
                    return;

                _progessPrecent = value;
                RaisePropertyChanged(nameof(DownloadProgessPercent));
            }
        }

        private string _title;

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal))
                    return;

                _text = value;
                RaisePropertyChanged(nameof(Text));
            }
        }

        private string _softwareMessage;

        public string SoftwareMessage
        {
            get => _softwareMessage;
            set
            {
                if (string.Equals(_softwareMessage, value, StringComparison.Ordinal))
                    return;

                _softwareMessage = value;
                RaisePropertyChanged(nameof(SoftwareMessage));
            }
        }

        private UploadDataFilesViewModel _uploadViewModel;

        public UploadDataFilesViewModel UploadViewModel
        {
            get => _uploadViewModel;
            set
            {
                if (Equals(_uploadViewModel, value))
                    return;

                _uploadViewModel = value;
                RaisePropertyChanged(nameof(UploadViewModel));
            }
        }

        private bool _oledbDriversInstalled;

        public bool HasOledbDrivers
        {
            get => _oledbDriversInstalled;
            set
            {
                if (_oledbDriversInstalled == value)
                    return;

                _oledbDriversInstalled = value;
                RaisePropertyChanged(nameof(HasOledbDrivers));
            }
        }

        private bool _odbcDriversInstalled;

        public bool HasOdbcDrivers
        {
            get => _odbcDriversInstalled;
            set
            {
                if (_odbcDriversInstalled == value)
                    return;

                _odbcDriversInstalled = value;
                RaisePropertyChanged(nameof(HasOdbcDrivers));
            }
        }

        #endregion

        #region Constructors and Destructors

        public SyncVerificationViewModel(Func<Task> retryAction)
        {
            _retryAction = retryAction;
            // Resolved from the container at construction, so the upload view model exists before
            // Initialize runs.
            UploadViewModel = MobileUnity.Resolve<UploadDataFilesViewModel>();
        }

        #endregion

        #region Public members

        public async Task Initialize()
        {
            // IsRefreshing covers the whole check and is cleared in finally, even when the probing
            // throws.
            IsRefreshing = true;
            try
            {
                // Cleared first so that a stale success is not shown while a new check runs.
                IsSuccess = false;
                await Task.Run(() =>
                                 {
                                     var bridgeService = MobileUnity.Resolve<IBridgeService>();
                                     var engine = bridgeService.GetEngineService();
                                     // With no engine, only the message is set. The lines after
                                     // Task.Run still run, using whatever staging values are
                                     // already there.
                                     if (engine == null)
                                     {
                                         SoftwareMessage = "Aucun logiciel trouvé";
                                         return;
                                     }
                                     _softwareSource = engine.SoftwareSource;
                                     // The error text is kept in _error for the report below when
                                     // reading fails.
                                     _canReadData = engine.CanReadPatientData(out _error);
                                     if (_canReadData)
                                     {
                                         // Readable data implies a usable driver, so no driver
                                         // probing is done.
                                         _hasDriver = true;
                                     }
                                     else
                                     {
                                         switch (_softwareSource)
                                         {
                                             // Vega and Kine4000 need both the OLEDB and ODBC
                                             // drivers; having only one leaves _hasDriver false.
                                             case SoftwareSource.Vega:
                                             case SoftwareSource.Kine4000:
                                                 _hasOledbDrivers = bridgeService.HasOledbDrivers();
                                                 _hasOdbcDrivers = bridgeService.HasOdbcDrivers();
                                                 _hasDriver = _hasOledbDrivers && _hasOdbcDrivers;
                                                 break;
                                             // KineMax counts as having its driver even though its
                                             // data could not be read, so it goes on to the
                                             // read-error path.
                                             case SoftwareSource.KineMax:
                                                 _hasDriver = true;
                                                 break;
                                         }
                                     }
                                 }); 
                SetSoftwareName(_softwareSource); 
                HasOdbcDrivers = _hasOdbcDrivers;
                HasOledbDrivers = _hasOledbDrivers;
                HasDriver = _hasDriver;
                // This value is provisional. Only the Vega case below keeps the download button;
                // every other case clears it at the next step.
                ShowDownloadButton = !HasDriver;
                // Missing drivers on Vega stop here with an install prompt. IsSuccess stays false,
                // and CanReadData is not updated.
                if (!HasDriver && _softwareSource == SoftwareSource.Vega)
                {
                    Title = $" Composants supplémentaires requis";
                    Text = $"Afin de lire les données de votre logiciel, MonRdvKiné a besoin d'installer des composants supplémentaires. Veuillez télécharger et installer les composants requis avant de recommencer. MonRdvKiné installera 2 composants. Un redémarrage peut-être nécessaire.";
                    ShowDownloadButton = true;
                    return;
                }
                ShowDownloadButton = false;
                CanReadData = _canReadData;
                // Success needs both values. For example, Kine4000 with unreadable data and
                // missing drivers gives false and falls into the read-error branch.
                IsSuccess = HasDriver && CanReadData;
                if (!CanReadData)
                {
                    Title = $" Erreur de lecture";
                    Text = $"Données inaccessibles";
                    ShowUploadButton = true;
                    // Reports the engine's error text, while the view offers the upload button.
                    await LogHelper.ReportErrorOrSave("Data access error", "Can't read data : " + _error, true);
                }
               
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Leaves SoftwareMessage unchanged for any source not listed here.
        /// </summary>
        private void SetSoftwareName(SoftwareSource softwareSource)
        {
            switch (softwareSource)
            {
                case SoftwareSource.Vega:
                    SoftwareMessage = $"Logiciel trouvé : Véga";
                    break;
                case SoftwareSource.Kine4000:
                    SoftwareMessage = $"Logiciel trouvé : Kiné 4000";
                    break; 
                case SoftwareSource.KineMax:
                    SoftwareMessage = $"Logiciel trouvé : KinéMax";
                    break; 
            }
        }

        /// <summary>
        /// Handlers are attached before the download starts, so no early progress or completion
        /// event is missed. isOledb picks which of the two drivers to fetch.
        /// </summary>
        public void InstallDriver(bool isOledb)
        {
            var bridgeService = MobileUnity.Resolve<IBridgeService>();
            IsDownloading = true;
            ShowDownloadButton = false;
            bridgeService.DownloadProgress += BridgeServiceOnDownloadProgress;
            bridgeService.DownloadCompleted += BridgeServiceOnDownloadCompleted;
            if (isOledb)
            {
                bridgeService.DownloadOledbDriver();
            }
            else
            {
                bridgeService.DownloadOdbcDriver();
            }

        }

        public Task Retry()
        {
            return _retryAction.Invoke();
        }

        /// <summary>
        /// Declared async void because it is an event handler. It unhooks both handlers, so each
        /// InstallDriver call is matched by one completion, and then runs the owner's callback when
        /// one was given.
        /// </summary>
        private async void BridgeServiceOnDownloadCompleted(object sender, EventArgs e)
        {
            IsDownloading = false;
            ShowDownloadButton = true;
            var bridgeService = MobileUnity.Resolve<IBridgeService>();
            bridgeService.DownloadProgress -= BridgeServiceOnDownloadProgress;
            bridgeService.DownloadCompleted -= BridgeServiceOnDownloadCompleted;
            if (_retryAction != null)
            {
                await _retryAction?.Invoke();
            }
        }

        private void BridgeServiceOnDownloadProgress(object sender, double e)
        {
            // The event may come from a worker thread, so bound properties are set on the main
            // thread. A fraction of 0.457 gives 45 percent, since the int cast truncates.
            Device.BeginInvokeOnMainThread(() =>
            {
                DownloadProgess = e;
                DownloadProgessPercent = (int)(e * 100);
            });
        }
        #endregion
    }
}
