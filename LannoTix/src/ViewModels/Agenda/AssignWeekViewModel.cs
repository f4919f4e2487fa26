/*
 * Prepares and submits the assignment of a template week to the agenda, for the week that holds a
 * chosen date. Initialize must run first. It stores the user id and derives the Monday-based Start
 * and the End six days later. It then loads the office physicians and copies the
 * cancellation-notification defaults from user settings. Last, it computes the bank holidays in
 * that window and loads the week templates. LoadWeeks fetches the templates only while online and
 * only until one load succeeds, which _isLoaded tracks, and OnConnectivityChanged retries it when
 * the connection returns. Send builds an AssignConfigurationModel from this view model and posts
 * it through the agenda service.
 */
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Plugin.Connectivity.Abstractions;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using System;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Dto;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Mobile.Core.Commands;
using LannoTix.Helpers;

namespace LannoTix.ViewModels.Agenda
{



    public class AssignWeekViewModel : PageViewModelBase
    {
        /// <summary>
        /// Set only after a successful template load, so LoadWeeks does not reload and a later
        /// reconnection does not retry.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Filled in Initialize. CheckBankHolidays reads the current physician from it and does
        /// nothing while it is null.
        /// </summary>
        private OfficePhysicians _physicians;
        /// <summary>
        /// Agenda owner passed to Initialize. It is used to fetch templates and, when office sync
        /// is on and it is not empty, it is sent as PhysicianId.
        /// </summary>
        private string _userId;

        #region Props

        private DateTime _date;
        /// <summary>
        /// Récupérer l'élément sélectionné dans l'agenda.
        /// </summary>
        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (DateTime.Equals(_date, value))
                    return;

                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }


        private DateTime _start;
        /// <summary>
        /// First day of the assigned week, with Kind forced to Unspecified in Initialize.
        /// CheckBankHolidays uses it as the lower bound of the holiday search.
        /// </summary>
        public DateTime Start
        {
            get { return _start; }
            set
            {
                if (DateTime.Equals(_start, value))
                    return;

                _start = value;
                RaisePropertyChanged(nameof(Start));
            }
        }
        private DateTime _end;
        /// <summary>
        /// Start plus six days, keeping the time of day and Kind of Start. It is the upper bound of
        /// the holiday search.
        /// </summary>
        public DateTime End
        {
            get { return _end; }
            set
            {
                if (DateTime.Equals(_end, value))
                    return;

                _end = value;
                RaisePropertyChanged(nameof(End));
            }
        }


        private List<PickerItem<AgendaConfigApi>> _weeks;
        public List<PickerItem<AgendaConfigApi>> Weeks
        {
            get { return _weeks; }
            set
            {
                // List equality here is by reference, so every list that LoadWeeks builds counts
                // as a change and raises the notification.
                if (Equals(Weeks, value))
                    return;

                _weeks = value;
                RaisePropertyChanged(nameof(Weeks));
            }
        }


        private PickerItem<AgendaConfigApi> _selectedWeek;
        /// <summary>
        /// Semaine sélectionnée
        /// </summary>
        public PickerItem<AgendaConfigApi> SelectedWeek
        {
            get { return _selectedWeek; }
            set
            {
                if (Equals(SelectedWeek, value))
                    return;

                _selectedWeek = value;
                RaisePropertyChanged(nameof(SelectedWeek));
            }
        }

        private bool _dontDuplicate = true;
        public bool DontDuplicate
        {
            get { return _dontDuplicate; }
            set
            {
                if (_dontDuplicate == value)
                    return;

                _dontDuplicate = value;
                RaisePropertyChanged(nameof(DontDuplicate));
            }
        }

        private bool _deletePreviousSlots = true;
        /// <summary>
        /// Supprimer les rdv et créneaux précedements affectés
        /// </summary>
        public bool DeletePreviousSlots
        {
            get { return _deletePreviousSlots; }
            set
            {
                if (_deletePreviousSlots == value)
                    return;

                _deletePreviousSlots = value;
                RaisePropertyChanged(nameof(DeletePreviousSlots));
            }
        }
        /// <summary>
        /// Replaced as a whole by CheckBankHolidays, and left unchanged when no current physician
        /// is known.
        /// </summary>
        private List<AppointmentCheckDTO> _bankHolidays;
        /// <summary>
        /// Liste des jours fériés
        /// </summary>
        public List<AppointmentCheckDTO> BankHolidays
        {
            get { return _bankHolidays; }
            set
            {
                if (Equals(_bankHolidays, value))
                    return;

                _bankHolidays = value;
                RaisePropertyChanged(nameof(BankHolidays));
            }
        }
        /// <summary>
        /// This flag, the other two notify flags and the two delays are seeded in Initialize from
        /// the physician parameters in user settings, and the user can then change them.
        /// </summary>
        private bool _notifyQueue;
        public bool NotifyQueue
        {
            get { return _notifyQueue; }
            set
            {
                if (_notifyQueue == value)
                    return;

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
                    return;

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
                    return;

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
                    return;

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
                    return;

                _alertDelay = value;
                RaisePropertyChanged(nameof(AlertDelay));
            }
        }

        #endregion

        /// <summary>
        /// Reloads weeks only when none have loaded yet and the new state is connected, so a first
        /// load that failed or ran offline is retried on reconnection.
        /// </summary>
        protected override async void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            base.OnConnectivityChanged(sender, e); 

            if(!_isLoaded && e.IsConnected)
            {
                await LoadWeeks();
            }
        }

        /// <summary>
        /// The order matters: Start and End and the physicians must exist before CheckBankHolidays
        /// runs, and the templates load last.
        /// </summary>
        public async Task Initialize(DateTime date, string userId)
        {
            _userId = userId;
            Date = date;
            // SpecifyKind drops any Utc or Local tag from the computed week start, and End
            // inherits that Kind through AddDays.
            Start = DateTime.SpecifyKind(date.StartOfWeek(DayOfWeek.Monday),DateTimeKind.Unspecified);
            End = Start.AddDays(6);

            // Must complete before CheckBankHolidays, which needs the current physician from this
            // result.
            _physicians = await MobileUnity.Resolve<OfficeRepository>().Get(false);
            PhysicianParameters parameters = UserSettings.Current.PhysicianParameters;
            NotifyAlert = parameters.CancellationNotifyAlertList;
            NotifyQueue = parameters.CancellationNotifyQueueList;
            NotifyOffice = parameters.CancellationNotifyOfficePatient;
            QueueDelay = parameters.NotifyQueueDelay;
            AlertDelay = parameters.NotifyAlertDelay;

            CheckBankHolidays();
            await LoadWeeks();
        }

        private async Task LoadWeeks()
        {
            // Returns at once when offline or already loaded, which makes repeated calls from
            // Initialize and from reconnection harmless once a load has succeeded.
            if (!IsConnected || _isLoaded)
                return;

            try
            {
                IsBusy = true;

                IAgendaService agendaService = MobileUnity.Resolve<IAgendaService>();
                IEnumerable<AgendaConfigApi> weeks = await agendaService.GetWeekTypes(_userId);

                if (agendaService.IsSuccess)
                {
                    // Each template becomes a picker item keyed by the template and labelled with
                    // its name.
                    Weeks = weeks.Select(x => new PickerItem<AgendaConfigApi>(x, x.Name)).ToList();
                    // Prefers the first template flagged as favourite, otherwise the first
                    // template. With an empty list, SelectedWeek becomes null.
                    SelectedWeek = Weeks.FirstOrDefault(x => x.Key.IsFavorite) ?? Weeks.FirstOrDefault();

                    _isLoaded = true;
                }
                else
                {
                    // On failure _isLoaded stays false, so the next reconnection or Initialize
                    // call tries again.
                    MessageBox.SetMessage(agendaService);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns true only when the service reports success. Offline and failed calls show a
        /// message and return false, and a call made while busy returns false silently.
        /// </summary>
        public async Task<bool> Send()
        {
            if (!IsConnected)
            {
                MessageBox.SetMessage(MessageType.BottomError, "Connectez vous à internet pour assigner votre semaine.", false);
                return false;
            }

            // Checked after connectivity, so a second tap during a pending request is dropped
            // without a message.
            if (IsBusy)
                return false;

            try
            {
                IsBusy = true;

                IAgendaService agendaService = MobileUnity.Resolve<IAgendaService>();
                AssignConfigurationModel model = new AssignConfigurationModel(this);
                bool isOffice = false;
                // With office sync on and a non-empty user id, the assignment is sent for that
                // physician and flagged as an office request. Otherwise isOffice stays false and
                // PhysicianId keeps whatever the model constructor set.
                if (UserSettings.Current.SyncOffice && !string.IsNullOrEmpty(_userId))
                {
                    model.PhysicianId = _userId;
                    isOffice = true;
                }

                await agendaService.AssignWeek(model, isOffice);
                if (agendaService.IsSuccess)
                {
                    return true;
                }
                else
                {
                    MessageBox.SetMessage(agendaService);
                    return false;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Maps each holiday returned for the physician's country and zip code between Start and
        /// End to a check entry. Each entry has DontAdd set and Reason Holiday, and is marked as
        /// part of a week assignment. DateFormat holds a two-digit day, a two-digit month and a
        /// four-digit year joined by dashes. DateStr holds the weekday, day and abbreviated month.
        /// Message puts the holiday name in quotes after the holiday label.
        /// </summary>
        public void CheckBankHolidays()
        {
            OfficePhysician physician = _physicians?.GetCurrent();
            if (physician == null)
                return;

            BankHolidays = Helpers.HolidaysHelper
                                        .NextHolidays(physician.CountryEnum, physician.Zipcode, Start, End)
                                        .Select(x => new AppointmentCheckDTO
                                        {
                                            DateFormat = x.Date.ToString("dd-MM-yyyy"),
                                            DateStr = x.Date.ToString("dddd d MMM", CultureInfoExtension.DateTimeUpperCase),
                                            DontAdd = true,
                                            Message = $"jour férié \"{x.Name}\"",
                                            Reason = CheckError.Holiday,
                                            IsWeekAssignation = true
                                        })
                                        .ToList();
        }



    }
}
