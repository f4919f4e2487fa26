/*
 * Prepares and submits a new agenda slot. Initialize takes a start date and a user id and loads
 * the form: the time of day, a default duration, motive and asset choice lists, and
 * cancellation-notification defaults copied from the user settings, with IsBusy held true while it
 * loads. AddSlot refuses when offline or busy, wraps the view model in a NewSlotModel and sends it
 * through the resolved IAgendaService. It posts on behalf of UserId when office sync is on, and
 * routes a failure's message to MessageBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces.Services;
using Mobile.Core.Models.Api;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Agenda;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Repositories;

namespace LannoTix.ViewModels.Agenda
{
    public class NewSlotViewModel : PageViewModelBase
    {
        public async Task Initialize(DateTime date, string userId)
        {
            try
            {
                // The finally clears IsBusy even when loading throws. The exception still reaches
                // the caller.
                await InitializeProperties(date, userId);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Raises IsBusy but never clears it. Callers other than Initialize must reset it
        /// themselves, or AddSlot will keep returning false.
        /// </summary>
        protected async Task InitializeProperties(DateTime date, string userId)
        {
            UserId = userId;
            IsBusy = true;
            Date = date;
            // Keeps only hours and minutes from the date: 14:37:52 gives 14:37:00.
            Time = new TimeSpan(0, date.Hour, date.Minute, 0);
            // Set before the asset query because Duration is passed to GetAllAssetsBooking.
            // Changing Duration later does not reload Assets.
            Duration = 30;
            await RefreshMotives();
            Assets = await AppointmentHelper.GetAllAssetsBooking(date, Duration);
            // The settings are copied once here, so later changes to PhysicianParameters do not
            // reach a form that is already open.
            var parameters = UserSettings.Current.PhysicianParameters;
            NotifyAlert = parameters.CancellationNotifyAlertList;
            NotifyQueue = parameters.CancellationNotifyQueueList;
            NotifyOffice = parameters.CancellationNotifyOfficePatient;
            QueueDelay = parameters.NotifyQueueDelay;
            AlertDelay = parameters.NotifyAlertDelay;
        }

        private string _userId;

        /// <summary>
        /// A null or empty value makes AddSlot post without setting PhysicianId and without
        /// secretary mode.
        /// </summary>
        protected string UserId
        {
            get { return _userId; }
            private set
            {
                if (string.Equals(_userId, value, StringComparison.Ordinal)) return;
                _userId = value;
                RaisePropertyChanged(nameof(UserId));
            }
        }

        private async Task RefreshMotives()
        {
            var motiveRepo = MobileUnity.Resolve<MotiveRepository>();
            var motives = await motiveRepo.Refresh(true);
            // Null motives are dropped and the rest are sorted by Text. ToList builds a new list,
            // so the Motives setter always sees a change and raises its notification.
            Motives = motives
                .Where(x => x != null)
                .Select(x => new ColorLabelViewModel(x))
                .OrderBy(x => x.Text).ToList();
        }

        private DateTime _date;

        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (_date == value)
                {
                    return;
                }

                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }

        private TimeSpan _time;

        public TimeSpan Time
        {
            get { return _time; }
            set
            {
                if (_time == value)
                {
                    return;
                }

                _time = value;
                RaisePropertyChanged(nameof(Time));
            }
        }

        private int _duration;

        public int Duration
        {
            get { return _duration; }
            set
            {
                if (_duration == value)
                {
                    return;
                }

                _duration = value;
                RaisePropertyChanged(nameof(Duration));
            }
        }

        private bool _isAtHome;

        public bool IsAtHome
        {
            get { return _isAtHome; }
            set
            {
                if (_isAtHome == value)
                {
                    return;
                }

                _isAtHome = value;
                RaisePropertyChanged(nameof(IsAtHome));
            }
        }

        private bool _isBlocked;

        public bool IsBlocked
        {
            get { return _isBlocked; }
            set
            {
                if (_isBlocked == value)
                {
                    return;
                }

                _isBlocked = value;
                RaisePropertyChanged(nameof(IsBlocked));
            }
        }

        private bool _notifyQueue;

        public bool NotifyQueue
        {
            get { return _notifyQueue; }
            set
            {
                if (_notifyQueue == value)
                {
                    return;
                }

                _notifyQueue = value;
                RaisePropertyChanged(nameof(NotifyQueue));
            }
        }

        private bool _notifyAlert;

        public bool NotifyAlert
        {
            get { return _notifyAlert; }
            set
            {
                if (_notifyAlert == value)
                {
                    return;
                }

                _notifyAlert = value;
                RaisePropertyChanged(nameof(NotifyAlert));
            }
        }

        private bool _notifyOffice;

        public bool NotifyOffice
        {
            get { return _notifyOffice; }
            set
            {
                if (_notifyOffice == value)
                {
                    return;
                }

                _notifyOffice = value;
                RaisePropertyChanged(nameof(NotifyOffice));
            }
        }

        private NotificationDelay _queueDelay;

        public NotificationDelay QueueDelay
        {
            get { return _queueDelay; }
            set
            {
                if (_queueDelay == value)
                {
                    return;
                }

                _queueDelay = value;
                RaisePropertyChanged(nameof(QueueDelay));
            }
        }

        private NotificationDelay _alertDelay;

        public NotificationDelay AlertDelay
        {
            get { return _alertDelay; }
            set
            {
                if (_alertDelay == value)
                {
                    return;
                }

                _alertDelay = value;
                RaisePropertyChanged(nameof(AlertDelay));
            }
        }

        private List<ColorLabelViewModel> _motives;

        public List<ColorLabelViewModel> Motives
        {
            get { return _motives; }
            set
            {
                // List equality is by reference, so assigning a new list with the same items still
                // raises the notification.
                if (Equals(Motives, value))
                {
                    return;
                }

                _motives = value;
                RaisePropertyChanged(nameof(Motives));
            }
        }

        private List<ColorLabelViewModel> _assets;

        public List<ColorLabelViewModel> Assets
        {
            get { return _assets; }
            set
            {
                if (Equals(Assets, value))
                {
                    return;
                }

                _assets = value;
                RaisePropertyChanged(nameof(Assets));
            }
        }

        public async Task<bool> AddSlot()
        {
            // The connectivity check comes before the busy check, so an offline user gets the
            // warning even while a load is running.
            if (!IsConnected)
            {
                MessageBox.SetMessage(MessageType.Warning,
                    "Connectez vous à internet pour assigner votre semaine.", false);
                return false;
            }

            if (IsBusy)
            {
                // A call made while busy returns false with no message and does not touch IsBusy.
                return false;
            }

            var model = new NewSlotModel(this);
            try
            {
                IsBusy = true;
                var service = MobileUnity.Resolve<IAgendaService>();

                var asSecretary = false;
                // Secretary mode needs both office sync and a known user. In that mode PhysicianId
                // is overwritten with UserId.
                if (UserSettings.Current.SyncOffice && !string.IsNullOrEmpty(UserId))
                {
                    asSecretary = true;
                    model.PhysicianId = UserId;
                }

                await service.NewSlot(model, asSecretary);
                // The service keeps the outcome of its last call in IsSuccess, and
                // MessageBox.SetMessage(service) shows the failure from that same state.
                if (service.IsSuccess)
                {
                    return true;
                }

                MessageBox.SetMessage(service);
                return false;
            }
            finally
            {
                // Runs on every exit after IsBusy was set, including exceptions. The two early
                // returns above never set IsBusy, so they leave it as it was.
                IsBusy = false;
            }
        }
    }
}
