/*
 * Drives an agenda screen: it loads appointments, notes, motives and assets for a window of days
 * around a date, groups them into one AgendaDayModel per day, and keeps a strip of DateInfo
 * entries with per-day statistics. Initialize works on a thread-pool task, refreshes assets and
 * motives, builds the window through SetAppointments, loads statistics around the current date,
 * then runs a full refresh. AddStats grows the strip using the loaded bounds _minStart and _maxEnd
 * and queries only the uncovered part, while RefreshDatesStats re-queries the whole known span and
 * rewrites the counts. Several preferences are written through to UserSettings on each change, and
 * two semaphores serialize refreshes and date taps.
 */
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Models.Table;
using LannoTix.Models.Ui;
using LannoTix.Repositories;
using LannoTix.Services;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using Mobile.Core.ViewModels.Pages;
using Mobile.Core.Views;
using Plugin.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LannoTix.ViewModels.Agenda
{
    public class AgendaViewModel : PageViewModelBase
    {
        /// <summary>
        /// Days loaded on each side of a date for the statistics strip; for 10 June the span is 11
        /// May to 10 July.
        /// </summary>
        private const int DatesSpan = 30;
        private IEnumerable<Appointment> _appointments;
        private IList<AgendaDayModel> _appointmentsInfo;
        private DateTime _currentDate;
        private int _nbDays;
        /// <summary>
        /// Lets only one RefreshAppointments body run at a time.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);
        private ObservableRangeCollection<DateInfo> _dates;
        private bool _isPullToRefreshing;
        private bool _isStatsPanelHidden;
        private string _title;
        private List<OfficePhysician> _officePhysicians;
        private OfficePhysician _selectedOfficePhysician;
        private readonly UserSettings _userSettings;
        private string _userId;
        private readonly AppointmentRepository _appointmentRepository;
        private readonly MotiveRepository _motivesRepository;
        private readonly AssetRepository _assetRepository;
        private readonly NoteRepository _noteRepository;
        /// <summary>
        /// Together with _maxEnd, these are the bounds of the range already requested through
        /// AddStats; the MaxValue and MinValue sentinels mean nothing has been loaded yet.
        /// </summary>
        private DateTime _minStart = DateTime.MaxValue;
        private DateTime _maxEnd = DateTime.MinValue;
        /// <summary>
        /// Used with _lastTapped so that, in a burst of taps, the taps that queue up behind a
        /// running load are dropped except the latest.
        /// </summary>
        private readonly SemaphoreSlim _tappedSemaphore = new SemaphoreSlim(1);
        private long _lastTapped;
        private bool _isLandScape;
        /// <summary>
        /// Together with _end, this is the window last built by SetAppointments, used to skip
        /// rebuilding an unchanged range.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        /// <summary>
        /// Makes a refresh that starts while another is running return at once instead of queuing
        /// on the semaphore.
        /// </summary>
        private bool _isRefreshing;
        private AgendaColor _agendaColor;
        private AppointmentStatus _agendaNavigationBarStats;

        /// <summary>
        /// OfficePhysicians must be filled before SetPhysician runs, because the selection is
        /// looked up in that list; only physicians with reader access are kept.
        /// </summary>
        public AgendaViewModel()
        {
            _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
            _motivesRepository = MobileUnity.Resolve<MotiveRepository>();
            _assetRepository = MobileUnity.Resolve<AssetRepository>();
            _noteRepository = MobileUnity.Resolve<NoteRepository>();

            _userSettings = UserSettings.Current;
            _agendaColor = _userSettings.AgendaColor;
            _agendaNavigationBarStats = _userSettings.AgendaNavigationBarStats;

            var now = MobileUnity.Resolve<IDateTimeService>().Now;
            CurrentDate = now;
            Dates = new ObservableRangeCollection<DateInfo>();
            IsStatsPanelHidden = _userSettings.IsStatsPanelHidden;
            OfficePhysicians = _userSettings.OfficePhysicians.Physicians.Where(x => x.HasReaderAccess).ToList();
            SetPhysician();
        }

        /// <summary>
        /// Picks the saved physician if it is still in the list and readable, else the settings'
        /// current physician, else the first entry, and leaves the selection null when the list is
        /// empty; any selection it makes is saved back to settings by the setter.
        /// </summary>
        private void SetPhysician()
        {
            if (!string.IsNullOrEmpty(_userSettings.SelectedPhysician))
            {
                SelectedOfficePhysician = OfficePhysicians.FirstOrDefault(x => x.Id == _userSettings.SelectedPhysician && x.HasReaderAccess);
            }
            if (SelectedOfficePhysician == null)
            {
                SelectedOfficePhysician = OfficePhysicians.FirstOrDefault(x => x.Id == _userSettings.OfficePhysicians.Current) ?? OfficePhysicians.FirstOrDefault();
            }
        }

        /// <summary>
        /// Wraps InitializeAsync in Task.Run, so the loading starts on a thread-pool thread rather
        /// than on the caller's.
        /// </summary>
        public async Task Initialize()
        {
            await Task.Run(InitializeAsync);
        }

        /// <summary>
        /// Assets and motives are refreshed first because SetAppointments fills the loaded
        /// appointments from those repositories.
        /// </summary>
        private async Task InitializeAsync()
        {
            await _assetRepository.Refresh(false);
            await _motivesRepository.Refresh(false);

            await SetAppointments(CurrentDate, false);
            await AddStats(CurrentDate);
            await _noteRepository.Refresh();
            // Refresh then reloads appointments and notes, rebuilds the window with force and
            // rewrites the statistics of the strip.
            await Refresh();
        }

        /// <summary>
        /// Unchanged values return early, so settings are saved only on a real change.
        /// </summary>
        public AgendaColor AgendaColor
        {
            get => _agendaColor;

            set
            {
                if (_agendaColor == value)
                {
                    return;
                }

                _agendaColor = value;
                RaisePropertyChanged(nameof(AgendaColor));
                UserSettings.Current.AgendaColor = value;
                UserSettings.Current.Save();
            }
        }

        /// <summary>
        /// Status passed to every Statistics query; the setter only stores and saves it, and the
        /// strip picks it up on the next AddStats or RefreshDatesStats call.
        /// </summary>
        public AppointmentStatus AgendaNavigationBarStats
        {
            get => _agendaNavigationBarStats;
            set
            {
                if (_agendaNavigationBarStats == value)
                {
                    return;
                }

                _agendaNavigationBarStats = value;
                RaisePropertyChanged(nameof(AgendaNavigationBarStats));
                UserSettings.Current.AgendaNavigationBarStats = value;
                UserSettings.Current.Save();
            }
        }

        public IEnumerable<Appointment> Appointments
        {
            get => _appointments;
            set
            {
                if (Equals(Appointments, value))
                {
                    return;
                }

                _appointments = value;
                RaisePropertyChanged(nameof(Appointments));
            }
        }

        public IList<AgendaDayModel> AppointmentsInfo
        {
            get => _appointmentsInfo;
            set
            {
                if (Equals(AppointmentsInfo, value))
                {
                    return;
                }

                _appointmentsInfo = value;
                RaisePropertyChanged(nameof(AppointmentsInfo));
            }
        }

        public DateTime CurrentDate
        {
            get => _currentDate;
            set
            {
                if (DateTime.Equals(_currentDate, value))
                {
                    return;
                }

                _currentDate = value;
                RaisePropertyChanged(nameof(CurrentDate));
            }
        }

        /// <summary>
        /// Set by EndCalendarDate from the orientation-specific day count each time a window is
        /// computed.
        /// </summary>
        public int NbDays
        {
            get => _nbDays;
            set
            {
                if (_nbDays == value)
                {
                    return;
                }

                _nbDays = value;
                RaisePropertyChanged(nameof(NbDays));
            }
        }

        public ObservableRangeCollection<DateInfo> Dates
        {
            get => _dates;
            set
            {
                if (Equals(Dates, value))
                {
                    return;
                }

                _dates = value;
                RaisePropertyChanged(nameof(Dates));
            }
        }

        public bool IsPullToRefreshing
        {
            get => _isPullToRefreshing;
            set
            {
                if (_isPullToRefreshing == value)
                {
                    return;
                }

                _isPullToRefreshing = value;
                RaisePropertyChanged(nameof(IsPullToRefreshing));
            }
        }

        public bool IsStatsPanelHidden
        {
            get => _isStatsPanelHidden;
            set
            {
                if (_isStatsPanelHidden == value)
                {
                    return;
                }

                _isStatsPanelHidden = value;
                RaisePropertyChanged(nameof(IsStatsPanelHidden));
                UserSettings.Current.IsStatsPanelHidden = value;
                UserSettings.Current.Save();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public List<OfficePhysician> OfficePhysicians
        {
            get => _officePhysicians;
            set
            {
                if (Equals(OfficePhysicians, value))
                {
                    return;
                }

                _officePhysicians = value;
                RaisePropertyChanged(nameof(OfficePhysicians));
            }
        }

        /// <summary>
        /// Each change writes the physician id to settings and saves; the setter does not itself
        /// reload appointments.
        /// </summary>
        public OfficePhysician SelectedOfficePhysician
        {
            get => _selectedOfficePhysician;
            set
            {
                if (Equals(_selectedOfficePhysician, value))
                {
                    return;
                }

                _selectedOfficePhysician = value;
                RaisePropertyChanged(nameof(SelectedOfficePhysician));
                _userSettings.SelectedPhysician = value.Id;
                _userSettings.Save();
            }
        }

        /// <summary>
        /// Id whose appointments, notes and statistics are loaded; only SetAppointments changes it.
        /// </summary>
        public string UserId
        {
            get => _userId;
            private set
            {
                if (string.Equals(_userId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _userId = value;

                RaisePropertyChanged(nameof(UserId));
            }
        }

        /// <summary>
        /// Has no backing field: it reads and writes the settings directly and saves before raising
        /// the change.
        /// </summary>
        public bool SyncOffice
        {
            get => _userSettings.SyncOffice;
            set
            {
                if (SyncOffice == value)
                {
                    return;
                }

                _userSettings.SyncOffice = value;
                _userSettings.Save();
                RaisePropertyChanged(nameof(SyncOffice));
            }
        }

        /// <summary>
        /// Orientation selects the portrait or landscape day count, so a change forces a rebuild
        /// even when the date stays the same.
        /// </summary>
        public async Task SetOrientation(bool isLandScape)
        {
            if (isLandScape == _isLandScape)
            {
                return;
            }
            _isLandScape = isLandScape;
            await SetAppointments(CurrentDate, true);
        }

        public async Task NavigateToDate(DateTime date)
        {
            // CurrentDate is bound to the view, so it is set through the main thread.
            App.InvokeOnMainThread(() => { CurrentDate = date; });
            await SetAppointments(date, false);
            await AddStats(date);
        }

        /// <summary>
        /// Each call stamps _lastTapped before waiting; once it holds the semaphore, a call whose
        /// stamp has been overwritten returns. With taps A, B and C during A's load, B wakes, sees
        /// C's stamp and returns, and C loads.
        /// </summary>
        public async Task DateTapped(DateTime date)
        {
            var currentTapped = DateTime.Now.Ticks;
            _lastTapped = currentTapped;
            await _tappedSemaphore.WaitAsync();
            date = date.Date;
            try
            {
                if (_lastTapped != currentTapped)
                {
                    return;
                }

                await SetAppointments(date, false);
                // Statistics are requested for DatesSpan days on each side of the tapped day;
                // AddStats queries only the part outside the loaded bounds.
                await AddStats(date.AddDays(-DatesSpan), date.AddDays(DatesSpan));
            }
            finally
            {
                _tappedSemaphore.Release();
            }
        }

        /// <summary>
        /// Takes the span of the strip, or DatesSpan days around CurrentDate when the strip is
        /// empty, widens it to the loaded bounds, and runs one Statistics query for it.
        /// </summary>
        public async Task RefreshDatesStats()
        {
            var startDate = Dates.Any() ? Dates.Min(x => x.DateTime).Date : CurrentDate.AddDays(-DatesSpan);
            var endDate = Dates.Any() ? Dates.Max(x => x.DateTime).Date : CurrentDate.AddDays(DatesSpan);
            // The sentinel check keeps a bound that was never loaded from replacing the start; the
            // end needs none because MinValue is never greater than a date.
            if (startDate > _minStart && _minStart != DateTime.MaxValue)
            {
                startDate = _minStart;
            }

            if (endDate < _maxEnd)
            {
                endDate = _maxEnd;
            }

            var stats = (await _appointmentRepository.Statistics(startDate, endDate, _agendaNavigationBarStats, UserId)).ToList();

            // The strip is bound to Dates, so it is read and changed on the main thread, after the
            // additions AddStats has queued there.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                foreach (var dateInfo in Dates.ToList())
                {
                    // Matching is by exact DateTime equality between the statistic date and the
                    // strip entry.
                    var stat = stats.FirstOrDefault(x => x.Date == dateInfo.DateTime);
                    if (stat != null)
                    {
                        dateInfo.Stats = stat.Stat;
                        // Marked rows are consumed here; the rows left unmarked become new strip
                        // entries below.
                        stat.IsProcessed = true;
                    }
                    else
                    {
                        // Days with no row are reset to zero so a count removed on the server does
                        // not linger.
                        dateInfo.Stats = 0;
                    }

                    dateInfo.AppointmentStatus = _agendaNavigationBarStats;
                }

                var newStats = stats.Where(x => !x.IsProcessed).Select(x => new DateInfo(x.Date) { Stats = x.Stat, AppointmentStatus = _agendaNavigationBarStats }).ToList();
                if (!newStats.Any())
                {
                    return;
                }

                Dates.AddRange(newStats);
            });
        }

        /// <summary>
        /// Covers DatesSpan days on each side of the given date.
        /// </summary>
        private async Task AddStats(DateTime currentDate)
        {
            await AddStats(currentDate.AddDays(-DatesSpan), currentDate.AddDays(DatesSpan));
        }

        /// <summary>
        /// Queries only the part outside the loaded bounds. With 11 May to 10 July loaded, a
        /// request for 1 June to 31 July queries 11 July to 31 July and moves _maxEnd; a request
        /// for 1 April to 31 May queries 1 April to 10 May and moves _minStart. The first call
        /// loads the whole range and sets both bounds.
        /// </summary>
        private async Task AddStats(DateTime startDate, DateTime endDate)
        {
            if (startDate >= _minStart && endDate <= _maxEnd)
            {
                return;
            }
            else if (startDate < _minStart && _minStart != DateTime.MaxValue)
            {
                // When the request reaches before the loaded bounds, the query is shortened to end
                // the day before the old lower bound.
                endDate = _minStart.AddDays(-1);
            }

            // Past the loaded bounds, the query starts the day after the old upper bound, which
            // is moved only then.
            if (endDate > _maxEnd && _maxEnd != DateTime.MinValue)
            {
                startDate = _maxEnd.AddDays(1);
            }
            else if (startDate < _minStart)
            {
                _minStart = startDate;
            }

            // The bounds move before the query runs, so the range counts as loaded even when the
            // query returns no rows.
            if (endDate > _maxEnd)
            {
                _maxEnd = endDate;
            }


            var stats = (await _appointmentRepository.Statistics(startDate, endDate, _agendaNavigationBarStats, UserId)).ToList();
            if (!stats.Any())
            {
                return;
            }

            var dates = stats.Select(x => new DateInfo(x.Date) { Stats = x.Stat, AppointmentStatus = _agendaNavigationBarStats }).ToList();
            // The appending happens on the main thread and is queued, not awaited, which is why
            // RefreshDatesStats also works on the main thread.
            if (Dates == null)
            {
                Dates = new ObservableRangeCollection<DateInfo>(dates);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => Dates.AddRange(dates));
            }
        }

        /// <summary>
        /// Each read builds a new Command. The pull-to-refresh indicator has its own flag, and
        /// passing true keeps IsRefreshing untouched; the flag is cleared in finally even if the
        /// refresh throws.
        /// </summary>
        public Command RefreshCommand => new Command(async () =>
        {
            try
            {
                IsPullToRefreshing = true;
                await RefreshAppointments(true);
            }
            finally
            {
                IsPullToRefreshing = false;
            }
        });

        public async Task Refresh()
        {
            await RefreshAppointments(false);
        }

        /// <summary>
        /// Raises change notifications so bindings re-read SyncOffice and OfficePhysicians without
        /// replacing them.
        /// </summary>
        public void ResetItems()
        {
            RaisePropertyChanged(() => SyncOffice);
            RaisePropertyChanged(() => OfficePhysicians);
        }

        /// <summary>
        /// Unless force is set, an unchanged window returns without loading anything, even if the
        /// requested day inside it differs.
        /// </summary>
        private async Task SetAppointments(DateTime date, bool force)
        {
            var start = EndCalendarDate(date, out var end);
            if (!force && start == _start && end == _end)
            {
                return;
            }

            _start = start;
            _end = end;
            var physician = SelectedOfficePhysician;
            string userId;
            // With SyncOffice on and a physician selected, that physician's agenda is shown under
            // their name; otherwise the settings' current physician is used and the title is the
            // formatted date for a one-day view or "Agenda".
            if (_userSettings.SyncOffice && physician != null)
            {
                Title = physician.Name;
                userId = physician.Id;
            }
            else
            {
                Title = NbDays == 1 ? date.ToString("dddd d MMMM", Mobile.Core.Extensions.CultureInfoExtension.DateTimeUpperCase) : "Agenda";
                userId = _userSettings.OfficePhysicians.Current;
            }


            // ResetCache runs before UserId takes the new id.
            if (userId != UserId)
            {
                ResetCache();
                UserId = userId;
            }

            Appointments = await _appointmentRepository.All(start, end, userId);
            if (physician != null && !physician.HasAccessToPrivateAppointment)
            {
                // The subject is replaced on the loaded appointment objects when the selected
                // physician lacks access to private appointments.
                Appointments.Where(x => x.IsPrivate).ForEach(x => x.Subject = "Privé");
            }
            
            var notes = await _noteRepository.AllForAgendaPeriod(start, end, userId);
            await _motivesRepository.FillAppointments(Appointments);
            await _assetRepository.FillAppointments(Appointments);
            // Appointments are grouped by the date of their start, so each one appears only on the
            // day it begins.
            var appointmentDays = Appointments.GroupBy(x => x.StartDateTime.Date).ToArray();
            var result = new List<AgendaDayModel>();
            // Builds one model per day from start to end inclusive; days without appointments get
            // an empty sequence, and the model whose day equals the requested date is flagged.
            for (var day = start; day <= end; day = day.AddDays(1))
            {
                var appointmentDay = appointmentDays.FirstOrDefault(x => x.Key == day) ?? Enumerable.Empty<Appointment>();
                // A note belongs to a day when its date falls in the half-open interval from that
                // midnight to the next.
                var noteDay = notes.Where(x => x.Date >= day && x.Date < day.AddDays(1)).ToList();
                result.Add(new AgendaDayModel(day, appointmentDay, date == day, UserId) { Notes = noteDay });
            }

            AppointmentsInfo = result;
        }

        /// <summary>
        /// Returns the window start and sets end through the out parameter, and sets NbDays as a
        /// side effect. Below 5 days the window starts at the date itself: 3 days from Thursday the
        /// 12th gives the 12th to the 14th. From 5 days up it starts at StartOfWeek for Monday and
        /// runs NbDays days. With 0 days, end precedes start and SetAppointments builds no day
        /// models.
        /// </summary>
        private DateTime EndCalendarDate(DateTime date, out DateTime end)
        {
            date = date.Date;

            var settings = UserSettings.Current;

            NbDays = _isLandScape ? settings.AgendaDayCountLandscape : settings.AgendaDayCountPortrait;
            if (NbDays < 5)
            {
                end = date.AddDays(NbDays - 1);
                return date;
            }

            var start = date.StartOfWeek(DayOfWeek.Monday);
            end = start.AddDays(NbDays - 1);
            return start;
        }

        /// <summary>
        /// A call made while another refresh is running returns at once. Otherwise appointments and
        /// notes are refreshed, the window around CurrentDate is rebuilt with force, and the strip
        /// statistics are rewritten, in that order; the finally block clears the progress bar and
        /// both flags even on failure.
        /// </summary>
        private async Task RefreshAppointments(bool fromPullToRefresh)
        {
            if (_isRefreshing)
            {
                return;
            }

            _isRefreshing = true;
            await _refreshSemaphore.WaitAsync();
            try
            {
                // IsRefreshing is toggled only here because pull-to-refresh shows its own
                // indicator through IsPullToRefreshing.
                if (!fromPullToRefresh)
                {
                    IsRefreshing = true;
                }

                ShowProgressBar(true);
                await _appointmentRepository.Refresh();
                await _noteRepository.Refresh();
                // Force reloads the range of the current day even though it is unchanged, and flags
                // that day within it.
                await SetAppointments(CurrentDate.Date, true);
                await RefreshDatesStats();
            }
            finally
            {
                ShowProgressBar(false);
                if (!fromPullToRefresh)
                {
                    IsRefreshing = false;
                }

                _isRefreshing = false;
                _refreshSemaphore.Release();
            }
        }

        private void ResetCache()
        {
        }
    }
}
