/*
 * Shows one patient's details: the name and physician relation, how many documents and notes the
 * patient has, upcoming appointments, and a paged list of notifications. Initialize first fills
 * everything from the local repositories, then, if the device is online, asks each repository to
 * refresh and reloads its data in parallel. Appointments and notifications are loaded through
 * their own public calls. Work runs on background tasks, and bound properties are assigned inside
 * App.InvokeOnMainThread. The note total adds two counters that different steps update, and two
 * semaphores keep refreshes and notification paging from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces;
using LannoTix.Interfaces.ViewModels;
using LannoTix.Interfaces.Views;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Models.Ui;
using LannoTix.Repositories;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LannoTix.ViewModels.Patients
{
    public class PatientViewModel : PageViewModelBase, IHaveRelation, IHaveRefreshCommand
    {

        /// <summary>
        /// Page size for notification fetches, which also drives the skip offset. For example,
        /// after the first page the offset is 30, so the next LoadMoreNotifications reads items 30
        /// to 59 and moves the offset to 60.
        /// </summary>
        private const int NotificationBulkCount = 30;

        /// <summary>
        /// Subscribers get the view model after a relation loaded from the store has been applied;
        /// the event is not raised on UWP.
        /// </summary>
        public delegate void RelationUpdatedHandler(PatientViewModel vm);
        public event RelationUpdatedHandler RelationUpdated;
        /// <summary>
        /// Held by GetLastNotifications and LoadMoreNotifications, so the skip offset and the list
        /// change for one page at a time.
        /// </summary>
        private readonly SemaphoreSlim _notificationSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Lets only one RefreshAsync run its network refresh at a time.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);
        private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
        private readonly NotificationRepository _notificationRepository = MobileUnity.Resolve<NotificationRepository>();
        private readonly DocumentRepository _documentRepository = MobileUnity.Resolve<DocumentRepository>();
        private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
        private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
        private readonly MotiveRepository _motiveRepository = MobileUnity.Resolve<MotiveRepository>();
        private readonly AssetRepository _assetRepository = MobileUnity.Resolve<AssetRepository>();

        /// <summary>
        /// Offset of the next notification page; GetLastNotifications resets it to one page size.
        /// </summary>
        private int _notificationSkipPosition;
        private IEnumerable<Appointment> _appointments;
        private PhysicianPatientRelation _relation;
        /// <summary>
        /// Standalone note count. Background refresh tasks write it, and main-thread callbacks read
        /// it, which is why it is volatile.
        /// </summary>
        private volatile int _noteCount;
        /// <summary>
        /// Count of appointments whose description is not empty; GetAppointments rewrites it on
        /// every load.
        /// </summary>
        private volatile int _appointmentNoteCount;
        /// <summary>
        /// Maps a physician id to the display name "LastName FirstName", built once from the office
        /// settings; ToDictionary throws if two physicians share an id.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _physicians;
        /// <summary>
        /// Items belonging to this physician id keep their own name in SetPhysicianName.
        /// </summary>
        private readonly string _currentUserId;
        private readonly UserSettings _userSettings;

        /// <summary>
        /// Reads the current user settings once, so the physician names stay as they were when the
        /// view model was built.
        /// </summary>
        public PatientViewModel()
        {
            _userSettings = UserSettings.Current;
            _physicians = _userSettings.OfficePhysicians.Physicians.ToDictionary(x => x.Id, x => $"{x.LastName} {x.FirstName}");
            _currentUserId = _userSettings.OfficePhysicians.Current;
        }

        public PatientViewModel(int patientId)
            : this()
        {
            // PatientId is get-only, so only these constructors can set it.
            PatientId = patientId;
        }

        /// <summary>
        /// Names passed in let the header show before the stored relation is read;
        /// GetPatientFromCache later overwrites them.
        /// </summary>
        public PatientViewModel(int patientId, string lastname, string firstName)
            : this(patientId)
        {
            LastName = lastname;
            FirstName = firstName;
        }

        public async Task Initialize()
        {
            // Runs off the caller's thread and completes only after both the cache load and the
            // refresh have finished.
            await Task.Run(InitializeAsync);
        }

        private async Task InitializeAsync()
        {
            // Stored data is shown first so the screen fills even when the refresh later returns
            // early because the device is offline.
            await GetDataFromCache();
            await Refresh();
        }

        /// <summary>
        /// Reads from local storage only. The finally block hides the progress bar and clears
        /// IsRefreshing even if a repository call throws.
        /// </summary>
        private async Task GetDataFromCache()
        {
            try
            {
                ShowProgressBar(true);
                IsRefreshing = true;
                // Short pause so the progress bar can show before the work starts, as in
                // RefreshAsync.
                await Task.Delay(100);
                await GetPatientFromCache(PatientId);

                DocumentCount = await _documentRepository.CountForPatient(PatientId);
                _noteCount = await _noteRepository.CountForPatient(PatientId);
                _appointmentNoteCount = await _appointmentRepository.NoteCount(PatientId);
                // Example: 3 standalone notes and 2 appointments with a description give a
                // NoteCount of 4 + 1 = 5 only if those are the counts; here 3 + 2 = 5.
                NoteCount = _noteCount + _appointmentNoteCount;

                HasAppointments = await _appointmentRepository.PatientHasAppointmentsToCome(PatientId);
            }
            finally
            {
                ShowProgressBar(false);
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Set once per view model, so LoadAppointments does its work only on the first call.
        /// </summary>
        private bool _appointmentLoaded;

        //Appointments and notifications are way out of the main load as there are too slow to load
        public async Task LoadAppointmentsAsync()
        {
            await Task.Run(LoadAppointments);
        }

        private async Task LoadAppointments()
        {
            try
            {
                if (_appointmentLoaded)
                {
                    return;
                }
                // The flag is set before loading, so a call made during the load, or after a
                // failed one, returns at once.
                _appointmentLoaded = true;
                ShowProgressBar(true);
                IsRefreshing = true;
                await Task.Delay(100);

                // The list is built off the UI thread, then assigned on the main thread because
                // views bind to Appointments.
                var appointments = await GetAppointments();
                App.InvokeOnMainThread(() =>
                {
                    Appointments = appointments;
                });
            }
            finally
            {
                ShowProgressBar(false);
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Does nothing if the store has no relation for the id, so the current names and relation
        /// stay.
        /// </summary>
        private async Task GetPatientFromCache(int id)
        {
            var relation = await _patientRepository.One(id);
            if (relation is null)
                return;
            App.InvokeOnMainThread(() =>
            {
                Relation = relation;
                LastName = relation.Patient.LastName;
                FirstName = relation.Patient.FirstName;
                // Relation is raised a second time here, after the names are set, so views that
                // read them together see the updated values.
                RaisePropertyChanged(() => Relation);
                if (RelationUpdated != null && Device.RuntimePlatform != Device.UWP)
                    RelationUpdated(this);
                RaisePropertyChanged(() => AddressVisibility);
            });
        }

        public async Task Refresh()
        {
            await Task.Run(RefreshAsync);
        }

        private async Task RefreshAsync()
        {
            // Returns at once if a load already flagged IsRefreshing; the semaphore covers two
            // calls that both pass this check.
            if (IsRefreshing)
            {
                return;
            }

            await _refreshSemaphore.WaitAsync();
            try
            {
                // When offline it returns before the progress bar is shown; the finally block
                // still releases the semaphore.
                if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
                {
                    return;
                }

                ShowProgressBar(true);
                IsRefreshing = true;
                await Task.Delay(100); // delay to force ui refresh else the task run is executed before and the progressbar doesn't show
                // The five refreshes run at the same time. Each returns quietly if its repository
                // refresh fails, so one failed source does not block the others. An exception from
                // any of them surfaces only after all have finished.
                await Task.WhenAll(
                        RefreshPatient(),
                        RefreshNotifications(),
                        RefreshAppointments(),
                        RefreshDocuments(),
                        RefreshNotes()
                    );
            }
            finally
            {
                ShowProgressBar(false);
                IsRefreshing = false;
                _refreshSemaphore.Release();
            }
        }

        /// <summary>
        /// NoteCount is recomputed here because GetAppointments has just rewritten
        /// _appointmentNoteCount.
        /// </summary>
        private async Task RefreshAppointments()
        {
            if (!(await _appointmentRepository.Refresh()).IsSuccess)
            {
                return;
            }

            var appointments = await GetAppointments();
            App.InvokeOnMainThread(() =>
            {
                NoteCount = _appointmentNoteCount + _noteCount;
                Appointments = appointments;
            });
        }

        /// <summary>
        /// Fills motives and assets, computes each duration, counts the appointments that have a
        /// description and sets physician names before returning the list. For example, 5
        /// appointments with 2 descriptions set _appointmentNoteCount to 2.
        /// </summary>
        private async Task<List<Appointment>> GetAppointments()
        {
            var appointments = await _appointmentRepository.AllForPatient(PatientId);
            await _motiveRepository.FillAppointments(appointments);
            await _assetRepository.FillAppointments(appointments);
            appointments.ForEach(x => x.ComputeDuration());
            _appointmentNoteCount = appointments.Count(x => !string.IsNullOrEmpty(x.Description));
            SetPhysicianName(appointments);
            return appointments;
        }

        /// <summary>
        /// Changes nothing unless office sync is on. Items belonging to the current user, or to a
        /// physician not in the office list, keep their name. An item for office physician "X" gets
        /// "LastName FirstName" from _physicians.
        /// </summary>
        private void SetPhysicianName(IEnumerable<IHavePhysicianName> items)
        {
            if (!_userSettings.SyncOffice)
            {
                return;
            }
            items.Where(x => x.PhysicianId != _currentUserId && _physicians.ContainsKey(x.PhysicianId)).ForEach(x => x.PhysicianName = _physicians[x.PhysicianId]);
        }

        private async Task RefreshNotes()
        {
            if (!(await _noteRepository.Refresh()).IsSuccess)
            {
                return;
            }

            var notes = await _noteRepository.AllForPatient(PatientId);
            // The standalone note count comes from the refreshed list, not from the
            // CountForPatient call used in the cache load.
            _noteCount = notes.Count;

            App.InvokeOnMainThread(() =>
            {
                NoteCount = _appointmentNoteCount + _noteCount;
            });
        }

        private async Task RefreshDocuments()
        {
            if (!(await _documentRepository.Refresh()).IsSuccess)
            {
                return;
            }

            // After a refresh the count comes from the full document list; the cache load uses
            // CountForPatient.
            var documentCount = (await _documentRepository.AllForPatient(PatientId)).Count;
            App.InvokeOnMainThread(() =>
            {
                DocumentCount = documentCount;
            });
        }

        private async Task RefreshPatient()
        {
            if (!(await _patientRepository.Refresh()).IsSuccess)
            {
                return;
            }
            // Reloads the relation from the now-updated store, which also raises RelationUpdated.
            await GetPatientFromCache(PatientId);
        }

        private async Task RefreshNotifications()
        {
            if (!(await _notificationRepository.Refresh()).IsSuccess)
            {
                return;
            }

            await GetCachedNotifications();
        }

        //Notifications are way out of the main load as there are too slow to load
        public async Task LoadNotificationsAsync()
        {
            await Task.Run(GetCachedNotifications);
        }

        /// <summary>
        /// Loads the first page and replaces the bound list's contents on the main thread.
        /// </summary>
        private async Task GetCachedNotifications()
        {
            var lastNotifications = await GetLastNotifications();
            SetPhysicianName(lastNotifications);
            App.InvokeOnMainThread(() =>
            {
                LastNotifications.SetList(lastNotifications);
            });
        }

        private async Task<IEnumerable<NotificationModel>> GetLastNotifications()
        {
            await _notificationSemaphore.WaitAsync();
            try
            {
                var ret = await GetNotifications(0);
                // The offset is set after the page read at 0, so the next LoadMoreNotifications
                // continues right after this first page.
                _notificationSkipPosition = NotificationBulkCount;
                return ret;
            }
            finally
            {
                _notificationSemaphore.Release();
            }
        }

        /// <summary>
        /// Appends the next page and advances the offset. Because it holds the semaphore,
        /// overlapping calls get different pages.
        /// </summary>
        public async Task LoadMoreNotifications()
        {
            await _notificationSemaphore.WaitAsync();
            try
            {
                var visits = await GetNotifications(_notificationSkipPosition);
                SetPhysicianName(visits);
                _notificationSkipPosition += NotificationBulkCount;
                LastNotifications.AddRange(visits);
            }
            finally
            {
                _notificationSemaphore.Release();
            }
        }

        /// <summary>
        /// IsLoading stays true while the repository call runs. A page shorter than the page size
        /// sets NoMoreData: 12 results out of 30 mark the end. A full page of exactly 30 does not,
        /// so the next call may return an empty page.
        /// </summary>
        private async Task<IEnumerable<NotificationModel>> GetNotifications(int skip)
        {
            try
            {
                LastNotifications.IsLoading = true;
                IEnumerable<NotificationModel> visits = await _notificationRepository.AllForPatient(PatientId, NotificationBulkCount, skip);
                if (visits.Count() < NotificationBulkCount)
                {
                    LastNotifications.NoMoreData = true;
                }
                return visits;
            }
            finally
            {
                LastNotifications.IsLoading = false;
            }
        }

        /// <summary>
        /// True when a patient is loaded and has at least one of address, zipcode or city; null or
        /// empty values count as missing.
        /// </summary>
        public bool AddressVisibility => Relation?.Patient != null
                                         && (!string.IsNullOrEmpty(Relation.Patient.Address)
                                             || !string.IsNullOrEmpty(Relation.Patient.Zipcode)
                                             || !string.IsNullOrEmpty(Relation.Patient.City));

        public string LastName {
            get { return _lastname; }
            set
            {
                // Ordinal comparison, so a change in case alone counts as a change. PatientName is
                // raised as well because it is built from this value.
                if (string.Equals(_lastname, value, StringComparison.Ordinal))
                    return;
                _lastname = value;
                RaisePropertyChanged(nameof(PatientName));
                RaisePropertyChanged(nameof(LastName));
            }
        }

        public string FirstName {
            get { return _firstname; }
            set
            {
                // Same rule as LastName: an ordinal check, and PatientName is raised too.
                if (string.Equals(_firstname, value, StringComparison.Ordinal))
                    return;
                _firstname = value;
                RaisePropertyChanged(nameof(PatientName));
                RaisePropertyChanged(nameof(FirstName));
            }
        }

        public int PatientId { get; }

        private string _lastname, _firstname;

        public IEnumerable<Appointment> Appointments {
            get { return _appointments; }
            set
            {
                if (Equals(Appointments, value))
                    return;
                _appointments = value;
                // The next appointments are recomputed only when the new list has items. They use
                // IDateTimeService.Now and keep appointments starting at or after it, in ascending
                // order.
                if (_appointments != null && _appointments.Any())
                {
                    var now = MobileUnity.Resolve<IDateTimeService>().Now;
                    // Example: at 10:00, appointments at 9:00, 11:00 and 14:00 give
                    // NextAppointment = 11:00 and NextAppointments = [11:00, 14:00].
                    NextAppointment = _appointments.Where(x => x.StartDateTime >= now).OrderBy(x => x.StartDateTime).FirstOrDefault();
                    NextAppointments = _appointments.Where(x => x.StartDateTime >= now).OrderBy(x => x.StartDateTime).ToList();
                }
                RaisePropertyChanged(() => Appointments);
                RaisePropertyChanged(nameof(Appointments));
            }
        }

        /// <summary>
        /// Derived from the two name properties, whose setters raise change notification for it.
        /// </summary>
        public string PatientName => LastName + " " + FirstName;

        private Appointment _nextAppointment;

        public Appointment NextAppointment {
            get { return _nextAppointment; }
            set
            {
                if (Equals(_nextAppointment, value))
                    return;
                _nextAppointment = value;
                RaisePropertyChanged(nameof(NextAppointment));
            }
        }

        private List<Appointment> _nextAppointments;

        public List<Appointment> NextAppointments {
            get { return _nextAppointments; }
            set
            {
                if (Equals(NextAppointments, value))
                    return;
                _nextAppointments = value;
                RaisePropertyChanged(nameof(NextAppointments));
            }
        }

        private int _documentCount;

        public int DocumentCount {
            get { return _documentCount; }
            set
            {
                if (_documentCount == value)
                    return;
                _documentCount = value;
                RaisePropertyChanged(nameof(DocumentCount));
            }
        }

        private int _totalNoteCount;

        public int NoteCount {
            get { return _totalNoteCount; }
            set
            {
                if (_totalNoteCount == value)
                    return;
                _totalNoteCount = value;
                RaisePropertyChanged(nameof(NoteCount));
            }
        }

        /// <summary>
        /// False while no relation is loaded.
        /// </summary>
        public bool IsOnQueue => Relation?.IsOnQueue ?? false;

        public bool HasStartDate => Relation?.StartDate != null;

        public PhysicianPatientRelation Relation {
            get { return _relation; }
            set
            {
                // Compares references, so a reloaded relation with equal data still counts as a
                // change. The setter then raises the properties derived from it.
                if (ReferenceEquals(value, _relation))
                    return;
                _relation = value;
                RaisePropertyChanged(nameof(AddressVisibility));
                RaisePropertyChanged(nameof(IsOnQueue));
                RaisePropertyChanged(nameof(HasStartDate));
                RaisePropertyChanged(nameof(Relation));
                RaisePropertyChanged(() => AddressVisibility);
            }
        }

        private UpdatableList<NotificationModel> _lastNotifications = new UpdatableList<NotificationModel>(10);

        public UpdatableList<NotificationModel> LastNotifications {
            get { return _lastNotifications; }
            set
            {
                if (Equals(LastNotifications, value))
                    return;
                _lastNotifications = value;
                RaisePropertyChanged(nameof(LastNotifications));
            }
        }

        private bool _hasAppointments;

        public bool HasAppointments {
            get { return _hasAppointments; }
            set
            {
                if (_hasAppointments == value)
                    return;
                _hasAppointments = value;
                RaisePropertyChanged(nameof(HasAppointments));
            }
        }
    }
}
