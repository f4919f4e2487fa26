using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using Mobile.Core.Helpers;
using Xamarin.Forms;

namespace LannoTix.ViewModels
{
    /// <summary>
    /// The home tiles' counts, read from the local data.
    /// </summary>
    public class HomeViewModel : PageViewModelBase
    {
        private int _notesCount;
        private int _appointmentToDoCount;
        private int _lastNotificationCount;
        private int _pendingUploadCount;
        private bool _showUpgrade;

        public int NotesCount
        {
            get => _notesCount;
            set
            {
                if (_notesCount == value) return;
                _notesCount = value;
                RaisePropertyChanged();
            }
        }

        public int AppointmentToDoCount
        {
            get => _appointmentToDoCount;
            set
            {
                if (_appointmentToDoCount == value) return;
                _appointmentToDoCount = value;
                RaisePropertyChanged();
            }
        }

        public int LastNotificationCount
        {
            get => _lastNotificationCount;
            set
            {
                if (_lastNotificationCount == value) return;
                _lastNotificationCount = value;
                RaisePropertyChanged();
            }
        }

        public int PendingUploadCount
        {
            get => _pendingUploadCount;
            set
            {
                if (_pendingUploadCount == value) return;
                _pendingUploadCount = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True while the last version check found newer versions.
        /// </summary>
        public bool ShowUpgrade
        {
            get => _showUpgrade;
            set
            {
                if (_showUpgrade == value) return;
                _showUpgrade = value;
                RaisePropertyChanged();
            }
        }

        public ICommand RefreshCommand => new Command(async () => await Refresh());

        /// <summary>
        /// Returns true when a full resync is needed: the office's physicians changed and the user
        /// syncs the office, as at sign-in.
        /// </summary>
        public async Task<bool> Initialize()
        {
            ShowUpgrade = GlobalSettings.Current.LastVersions?.Any() == true;
            await RefreshCounts();
            return await MobileUnity.Resolve<OfficeRepository>().Refresh(false) && UserSettings.Current.SyncOffice;
        }

        private async Task Refresh()
        {
            ShowProgressBar(true);
            try
            {
                await new SynchronizationViewModel(true).RefreshAll();
                await RefreshCounts();
            }
            finally
            {
                ShowProgressBar(false);
            }
        }

        private async Task RefreshCounts()
        {
            // These tiles are only shown in the main app.
            if (AppConfig.IsSmsApp) return;

            NotesCount = (await MobileUnity.Resolve<NoteRepository>().TodayOnHome()).Count;
            AppointmentToDoCount = await MobileUnity.Resolve<AppointmentRepository>().OnHoldCount();
            LastNotificationCount = await MobileUnity.Resolve<NotificationRepository>().ToReadCount();
            PendingUploadCount = (await MobileUnity.Resolve<UploadRepository>().QueueList()).Count();
        }

        /// <summary>
        /// Signs the user out: no automatic sign-in any more, and the local data are deleted. The
        /// caller then shows the login page.
        /// </summary>
        public static async Task Logout()
        {
            await Helpers.PushTokenService.DeleteToken();
            GlobalSettings.Current.AutoConnect = false;
            GlobalSettings.Current.LastPassword = null;
            GlobalSettings.Save();

            // Needs UserSettings, which resets its sync date, so it runs before they are dropped.
            await DbAccessor.Current.DeleteDatabase();
            UserSettings.Logout();
        }
    }
}
