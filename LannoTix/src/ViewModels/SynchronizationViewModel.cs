/*
 * Downloads server data into the local repositories and exposes, for binding, a RefreshState for
 * each area plus a completed/total counter. The public entry points (RefreshAll, RefreshOffice and
 * the database part of ReSync) take one static semaphore shared by every instance, so only one of
 * them runs at a time across the app. The two refresh entry points time their work in a sync
 * trace, which GlobalSettings saves in finally. A run first refreshes the office, motive and asset
 * repositories in that order, then calls the generic Refresh<T> once per repository, one after
 * another. Built with isBackground set to true, it changes no state properties and passes false to
 * the office, motive and asset refreshes.
 */
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Models.Sync;
using LannoTix.Repositories;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using LannoTix.DataAccessLayer;

namespace LannoTix.ViewModels
{
    public class SynchronizationViewModel : ViewModelBase
    {
        #region properties and variables
        private readonly UserSettings _userSettings;
        /// <summary>
        /// Set only by the second constructor. When true, no RefreshState or counter is changed,
        /// and the office, motive and asset refreshes receive false.
        /// </summary>
        private readonly bool _isBackground;
        private RefreshState _officeRefreshed;
        private RefreshState _appointmentsRefreshed;
        private RefreshState _documentsRefreshed;
        private RefreshState _notesRefreshed;
        private RefreshState _notificationsRefreshed;
        private RefreshState _patientsRefreshed;
        private RefreshState _parametersRefreshed;
        /// <summary>
        /// Backs TotalTaskCount: the number of Refresh&lt;T&gt; calls planned for the current run.
        /// </summary>
        private int _tasksCount;
        /// <summary>
        /// Backs CompletedTaskCount, which advances only in foreground runs.
        /// </summary>
        private int _tasksCompleted;
        

        public RefreshState OfficeRefreshed
        {
            get => _officeRefreshed;
            set
            {
                if (_officeRefreshed == value)
                {
                    return;
                }

                _officeRefreshed = value;
                RaisePropertyChanged();
            }
        }

        public RefreshState AppointmentsRefreshed
        {
            get => _appointmentsRefreshed;
            set
            {
                if (_appointmentsRefreshed == value)
                {
                    return;
                }

                _appointmentsRefreshed = value;
                RaisePropertyChanged();
            }
        }

        public RefreshState DocumentsRefreshed
        {
            get => _documentsRefreshed;
            set
            {
                if (_documentsRefreshed == value)
                {
                    return;
                }

                _documentsRefreshed = value;
                RaisePropertyChanged();
            }
        }

        public RefreshState NotesRefreshed
        {
            get => _notesRefreshed;
            set
            {
                if (_notesRefreshed == value)
                {
                    return;
                }

                _notesRefreshed = value;
                RaisePropertyChanged();
            }
        }

        public RefreshState NotificationsRefreshed
        {
            get => _notificationsRefreshed;
            set
            {
                if (_notificationsRefreshed == value)
                {
                    return;
                }

                _notificationsRefreshed = value;
                RaisePropertyChanged();
            }
        }

        public RefreshState PatientsRefreshed
        {
            get => _patientsRefreshed;
            set
            {
                if (_patientsRefreshed == value)
                {
                    return;
                }

                _patientsRefreshed = value;
                RaisePropertyChanged();
            }
        }

        public RefreshState ParametersRefreshed
        {
            get => _parametersRefreshed;
            set
            {
                if (_parametersRefreshed == value)
                {
                    return;
                }

                _parametersRefreshed = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Static with a count of 1, so it is one lock for all instances. It is not reentrant: code
        /// already holding it must never call a method that waits on it again.
        /// </summary>
        private static readonly SemaphoreSlim RefreshSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Foreground instance: _isBackground keeps its default of false.
        /// </summary>
        public SynchronizationViewModel()
        {
            _userSettings = UserSettings.Current;
        }

        public SynchronizationViewModel(bool isBackground)
        {
            _isBackground = isBackground;
            _userSettings = UserSettings.Current;
        }

        /// <summary>
        /// Also raises ProgressMessage so the bound "done/total" text follows the change.
        /// </summary>
        public int TotalTaskCount
        {
            get => _tasksCount;
            set
            {
                if (_tasksCount == value)
                {
                    return;
                }

                _tasksCount = value;
                RaisePropertyChanged(nameof(ProgressMessage));
                RaisePropertyChanged();
            }
        }

        public int CompletedTaskCount
        {
            get => _tasksCompleted;
            set
            {
                if (_tasksCompleted == value)
                {
                    return;
                }

                _tasksCompleted = value;
                RaisePropertyChanged(nameof(ProgressMessage));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// For example, after two of six repositories have finished this reads "2/6".
        /// </summary>
        public string ProgressMessage => $"{CompletedTaskCount}/{TotalTaskCount}";
        #endregion
        public async Task ReSync()
        {
            // The database is dropped and then recreated for the current username before
            // everything is downloaded again. Offline it is kept, as nothing could be downloaded,
            // and the drop waits for a running refresh, which would write into it.
            await RefreshSemaphore.WaitAsync();
            try
            {
                if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
                {
                    return;
                }

                await DbAccessor.Current.DeleteDatabase();
                var userSetting = UserSettings.Current;
                await DbAccessor.Current.InitializeDb(userSetting.Username);
            }
            finally
            {
                // Released before the refreshes below, because RefreshAll waits on the same
                // semaphore and would block forever if it were still held here.
                RefreshSemaphore.Release();
            }

            // The patients' 10-second pause would leave the new database without them.
            await MobileUnity.Resolve<PatientRepository>().Refresh(true);
            // Repeats the patient refresh as part of the full pass, with Refresh() called without
            // arguments this time.
            await RefreshAll();
        }

        public async Task<bool> RefreshAll()
        {
            await RefreshSemaphore.WaitAsync();

            // Each call adds its own trace entry, which is timed until the finally block.
            var syncTrace = GlobalSettings.Current.AddSyncTrace(SyncType.Data);
            syncTrace.StartTimer();
            // Both counters go back to 0 so the previous run's progress is not shown.
            CompletedTaskCount = TotalTaskCount = 0;

            try
            {
                if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
                {
                    // Even offline, the finally block stops the timer, saves the trace and
                    // releases the lock.
                    return false;
                }

                if (AppConfig.IsSmsApp)
                {
                    syncTrace.AddStep("Sms App");
                    // Three matches the three Refresh<T> calls below. The office step is not
                    // counted because it never advances CompletedTaskCount.
                    TotalTaskCount = 3;

                    var cacheServices = new List<bool>();
                    await RefreshOffice(syncTrace);
                    await Refresh<AppointmentRepository>(x => AppointmentsRefreshed = x, cacheServices, syncTrace);
                    await Refresh<PatientRepository>(x => PatientsRefreshed = x, cacheServices, syncTrace);
                    await Refresh<ParametersRepository>(x => ParametersRefreshed = x, cacheServices, syncTrace);

                    // True if at least one repository reported IsSuccess. A reply of NotModified
                    // shows Success on screen but adds false here, so six NotModified replies
                    // return false. An exception from any repository stops the run and goes to the
                    // caller.
                    return cacheServices.Any(x => x);
                }
                else
                {
                    syncTrace.AddStep("Not Sms App");
                    // Six matches the six Refresh<T> calls below.
                    TotalTaskCount = 6;

                    var cacheServices = new List<bool>();
                    await RefreshOffice(syncTrace);

                    await Refresh<AppointmentRepository>(x => AppointmentsRefreshed = x, cacheServices, syncTrace);
                    await Refresh<DocumentRepository>(x => DocumentsRefreshed = x, cacheServices, syncTrace);
                    await Refresh<NoteRepository>(x => NotesRefreshed = x, cacheServices, syncTrace);
                    await Refresh<NotificationRepository>(x => NotificationsRefreshed = x, cacheServices, syncTrace);
                    await Refresh<PatientRepository>(x => PatientsRefreshed = x, cacheServices, syncTrace);
                    await Refresh<ParametersRepository>(x => ParametersRefreshed = x, cacheServices, syncTrace);

                    return cacheServices.Any(x => x);
                }
            }
            finally
            {
                // The timer stops before the save so that the saved trace includes the duration.
                syncTrace.StopTimer();
                GlobalSettings.Save();
                RefreshSemaphore.Release();
            }
        }

        #region Office Refresh
        /// <summary>
        /// Runs only the office step under the shared lock. It returns false when offline and true
        /// otherwise, since the private overload always returns true.
        /// </summary>
        public async Task<bool> RefreshOffice()
        {
            await RefreshSemaphore.WaitAsync();

            var syncTrace = GlobalSettings.Current.AddSyncTrace(SyncType.Data);
            syncTrace.StartTimer();
            CompletedTaskCount = TotalTaskCount = 0;

            try
            {
                if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
                {
                    return false;
                }

                await RefreshOffice(syncTrace);

                return true;
            }
            finally
            {
                syncTrace.StopTimer();
                GlobalSettings.Save();
                RefreshSemaphore.Release();
            }
        }

        /// <summary>
        /// Takes no lock: callers must already hold RefreshSemaphore. OfficeRefreshed only moves to
        /// InProgress and then Success. An exception from any of the three repositories goes to the
        /// caller and leaves it at InProgress.
        /// </summary>
        private async Task<bool> RefreshOffice(SyncTrace syncTrace)
        {
            try
            {
                #region Office Refresh
                if (!_isBackground)
                {
                    // Bound properties are set on the main thread. An InvalidOperationException
                    // from posting is ignored, so the sync goes on without that UI update.
                    Device.BeginInvokeOnMainThread(() => OfficeRefreshed = RefreshState.InProgress);
                }
            }
            catch (InvalidOperationException) { }

            // Office uses Get rather than Refresh. In a foreground run this, and the two calls
            // below, receive true.
            await MobileUnity.Resolve<OfficeRepository>().Get(!_isBackground);
            syncTrace.AddStep($"OfficeRepository refreshed");
            #endregion

            #region Motive Refresh
            await MobileUnity.Resolve<MotiveRepository>().Refresh(!_isBackground);
            syncTrace.AddStep($"MotiveRepository refreshed");
            #endregion

            #region Asset Refresh
            await MobileUnity.Resolve<AssetRepository>().Refresh(!_isBackground);
            syncTrace.AddStep($"AssetRepository refreshed");

            try
            {
                #region Office End Refresh
                if (!_isBackground)
                {
                    Device.BeginInvokeOnMainThread(() => OfficeRefreshed = RefreshState.Success);
                }
            }
            catch (InvalidOperationException) { }
            #endregion

            #endregion

            return true;
        }
        #endregion

        /// <summary>
        /// Shows InProgress, awaits the repository's Refresh, then shows Success when the result is
        /// a success or HTTP 304 NotModified, and Error otherwise. Only IsSuccess goes into
        /// statuses and is returned.
        /// </summary>
        private async Task<bool> Refresh<T>(Action<RefreshState> updateAction, ICollection<bool> statuses, SyncTrace syncTrace = null)
            where T : class, Interfaces.IRepository
        {
            var repositoryName = typeof(T).ToString().GetClassName();
            try
            {
                if (!_isBackground)
                {
                    Device.BeginInvokeOnMainThread(() => updateAction.Invoke(RefreshState.InProgress));
                }
            }
            catch (InvalidOperationException) { }

            // Called with no argument, whatever the background flag is.
            var refreshed = await MobileUnity.Resolve<T>().Refresh();
            try
            {
                if (!_isBackground)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        updateAction.Invoke(refreshed.IsSuccess || refreshed.Status == System.Net.HttpStatusCode.NotModified ? RefreshState.Success : RefreshState.Error);
                        // Incremented inside the main-thread callback, together with the state
                        // change, so background runs never advance the counter.
                        CompletedTaskCount++;
                    });
                }
            }
            catch (InvalidOperationException) { }
            // Added on every path, foreground or background. A NotModified reply counts as false
            // here.
            statuses.Add(refreshed.IsSuccess);

            // Writes the repository name followed by "success" or, on failure, the status value.
            syncTrace?.AddStep($"{repositoryName} : {(refreshed.IsSuccess ? "success" : $"{refreshed.Status}")}");
            return refreshed.IsSuccess;
        }
    }
}
