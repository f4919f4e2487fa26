/*
 * Drives the booking of a new appointment for one patient by loading the patient, the motives, the
 * bookable assets and the next free slots. Initialize and Refresh pull slots on a background task
 * and set the hour slider bounds on the main thread. GenerateAppointmentGroups then diffs the
 * per-day groups shown in AppointmentGroups against the slots that pass the hour window. The user
 * either picks listed slots (UpdateSelectedSlots, UnSelectSlots, ClearSelectedAppointments) or a
 * custom time (UpdateNewSlot), and either choice is written into NewRdvModel, which SendAsync
 * posts. The selection methods read _appointments, so they expect a slot refresh to have run
 * first; ColorLabelViewModel is the coloured list item used for motives and assets.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Mobile.Core.Models.App;
using Mobile.Core.Views;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces.Views;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Ui;
using LannoTix.Repositories;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LannoTix.ViewModels
{
    public class NewAppointmentViewModel : PageViewModelBase, IHaveRefreshCommand
    {
        /// <summary>
        /// Serialises GenerateAppointmentGroups, which is reached from background refresh tasks as
        /// well as from public callers.
        /// </summary>
        private readonly object _lockGeneration = new object();
        private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
        private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
        /// <summary>
        /// Counts generation runs that are running or waiting on the lock, changed only through
        /// Interlocked. A third concurrent caller gives up at once, because the run already waiting
        /// will read the newest slots and slider values when it gets the lock.
        /// </summary>
        private volatile int _waitingNb;
        private TimeSpan _newSlotTime;
        private Patient _patient;
        private bool _hasSlots;
        /// <summary>
        /// Last slot list from NextAvailable; the IsSelected flags on these instances are the
        /// user's slot selection, and RefreshAppointmentsAction carries them over to a new list by
        /// Id.
        /// </summary>
        private IEnumerable<Appointment> _appointments;
        private List<ColorLabelViewModel> _motives;
        private List<ColorLabelViewModel> _assets;
        private SuccessModel<PatientSummary> _apiResult;
        private NewRdvModel _newRdvModel;
        private IEnumerable<AppointmentGroup> _selectedAppointments;
        private ObservableRangeCollection<AppointmentGroup> _appointmentGroups;
        /// <summary>
        /// Lower and Upper form the visible hour window used by GenerateAppointmentGroups; Minimum
        /// and Maximum are the slider bounds derived from the slots.
        /// </summary>
        private float _lowerValue;
        private float _upperValue;
        private float _maximumValue;
        private float _minimumValue;

        public NewAppointmentViewModel()
        {
            AppointmentGroups = new ObservableRangeCollection<AppointmentGroup>();
            NewRdvModel = new NewRdvModel();
        }

        #region Properties

        /// <summary>
        /// Clears every selected flag and nulls the selection and NewRdvModel slot fields without
        /// rebuilding groups; needs _appointments to be loaded.
        /// </summary>
        public void ClearSelectedAppointments()
        {
            foreach (var model in _appointments.Where(x => x.IsSelected))
            {
                model.IsSelected = false;
            }

            SelectedAppointments = null;
            NewRdvModel.NewSlot = false;
            NewRdvModel.Slots = null;
        }

        public TimeSpan NewSlotTime
        {
            get => _newSlotTime;
            set
            {
                if (TimeSpan.Equals(_newSlotTime, value))
                {
                    return;
                }

                _newSlotTime = value;
                RaisePropertyChanged(nameof(NewSlotTime));
            }
        }

        public SuccessModel<PatientSummary> ApiResult
        {
            get => _apiResult;
            set
            {
                if (Equals(ApiResult, value))
                {
                    return;
                }

                _apiResult = value;
                RaisePropertyChanged(nameof(ApiResult));
            }
        }

        public NewRdvModel NewRdvModel
        {
            get => _newRdvModel;
            set
            {
                if (Equals(_newRdvModel, value))
                {
                    return;
                }

                _newRdvModel = value;
                RaisePropertyChanged(nameof(NewRdvModel));
            }
        }

        /// <summary>
        /// Also pushes the patient into NewRdvModel, which the constructor creates so it is not
        /// null here, and notifies PatientName because it derives from Patient.
        /// </summary>
        public Patient Patient
        {
            get => _patient;
            set
            {
                if (Equals(value, _patient))
                {
                    return;
                }
                
                _patient = value;
                RaisePropertyChanged(nameof(PatientName));
                RaisePropertyChanged(nameof(Patient));
                NewRdvModel.Patient = value;
            }
        }

        /// <summary>
        /// With no patient both parts concatenate as empty, giving a single space.
        /// </summary>
        public string PatientName => Patient?.LastName + " " + Patient?.FirstName;

        public bool HasSlots
        {
            get => _hasSlots;
            set
            {
                if (_hasSlots == value)
                {
                    return;
                }

                _hasSlots = value;
                RaisePropertyChanged(nameof(HasSlots));
            }
        }

        public List<ColorLabelViewModel> Motives
        {
            get => _motives;
            set
            {
                if (Equals(Motives, value))
                {
                    return;
                }

                _motives = value;
                RaisePropertyChanged(nameof(Motives));
            }
        }

        public List<ColorLabelViewModel> Assets
        {
            get => _assets;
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

        public IEnumerable<AppointmentGroup> SelectedAppointments
        {
            get => _selectedAppointments;
            set
            {
                if (Equals(SelectedAppointments, value))
                {
                    return;
                }

                _selectedAppointments = value;
                RaisePropertyChanged(nameof(SelectedAppointments));
            }
        }

        public ObservableRangeCollection<AppointmentGroup> AppointmentGroups
        {
            get => _appointmentGroups;
            set
            {
                if (Equals(AppointmentGroups, value))
                {
                    return;
                }

                _appointmentGroups = value;
                RaisePropertyChanged(nameof(AppointmentGroups));
            }
        }

        public float LowerValue
        {
            get => _lowerValue;
            set
            {
                if (_lowerValue == value)
                {
                    return;
                }

                _lowerValue = value;
                RaisePropertyChanged(nameof(LowerValue));
            }
        }

        public float UpperValue
        {
            get => _upperValue;
            set
            {
                if (_upperValue == value)
                {
                    return;
                }

                _upperValue = value;
                RaisePropertyChanged(nameof(UpperValue));
            }
        }

        public float MaximumValue
        {
            get => _maximumValue;
            set
            {
                if (_maximumValue == value)
                {
                    return;
                }

                _maximumValue = value;
                RaisePropertyChanged(nameof(MaximumValue));
            }
        }

        public float MinimumValue
        {
            get => _minimumValue;
            set
            {
                if (_minimumValue == value)
                {
                    return;
                }

                _minimumValue = value;
                RaisePropertyChanged(nameof(MinimumValue));
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// A patientId of 0 skips loading a patient; if the repository finds no patient the method
        /// returns before loading motives, assets or slots, and the finally still clears the busy
        /// flags.
        /// </summary>
        public async Task Initialize(int patientId)
        {
            WorkInProgress = true;
            try
            {
                IsBusy = true;
                if (patientId != 0)
                {
                    var patientLink = await _patientRepository.One(patientId);
                    if (patientLink == null)
                    {
                        return;
                    }

                    Patient = patientLink.Patient;
                }

                await RefreshMotives();

                Assets = await AppointmentHelper.GetAllAssetsBooking();

                // Passing init as true resets the slider window to fit the new slots; property
                // changes inside are marshalled to the main thread where needed.
                await Task.Run(async () =>
                {
                    await RefreshAppointmentsAction(true);
                });
            }
            finally
            {
                WorkInProgress = false;
                IsBusy = false;
            }
        }
        
        /// <summary>
        /// Syncs the appointment repository first, and only on success rebuilds the groups while
        /// keeping the user's current hour window (init false); a failure is shown in MessageBox
        /// and the old groups stay.
        /// </summary>
        public async Task Refresh()
        {
            WorkInProgress = true;

            try
            {
                await Task.Run(async () =>
                {
                    var refreshAppointment = await _appointmentRepository.Refresh();

                    if (refreshAppointment.IsSuccess)
                    {
                        await RefreshAppointmentsAction(false);
                    }
                    else
                    {
                        MessageBox.SetMessage(refreshAppointment);
                    }
                });
            }
            finally
            {
                WorkInProgress = false;
            }
        }

        /// <summary>
        /// Forces a motive refresh, drops null entries and sorts the wrapped items by title for
        /// display.
        /// </summary>
        private async Task RefreshMotives()
        {
            var motives = await MobileUnity.Resolve<MotiveRepository>().Refresh(true);
            Motives = motives.Where(x => x != null).Select(x => new ColorLabelViewModel(x)).OrderBy(x => x.Text).ToList();
        }

        /// <summary>
        /// Rebuilds slot state: copies selection onto the fresh list, derives slider bounds, then
        /// regenerates the day groups.
        /// </summary>
        private async Task RefreshAppointmentsAction(bool init)
        {
            var appointments = await _appointmentRepository.NextAvailable();
            if (_appointments != null && _appointments.Any())
            {
                // Reads the old list before it is replaced below, so selections survive a refresh
                // when the same Id comes back.
                var selectedIds = _appointments.Where(x => x.IsSelected).Select(x => x.Id);
                foreach (var model in appointments.Where(x => selectedIds.Contains(x.Id)))
                {
                    model.IsSelected = true;
                }
            }

            _appointments = appointments;

            int max;
            int min;

            if (appointments != null && appointments.Any())
            {
                // Adds one hour of margin on each side. Example: slots from 08:30 to 17:15 give
                // min 7 and max 18; on init the window becomes 8 to 18, which shows hours 8
                // through 17 because the filter uses Lower <= hour < Upper.
                max = _appointments.Max(x => x.StartDateTime.Hour) + 1;
                min = _appointments.Min(x => x.StartDateTime.Hour) - 1;

                HasSlots = true;
            }
            else
            {
                // With no slots the bounds fall back to 6 to 22, and an init window of 7 to 22.
                max = 22;
                min = 6;

                HasSlots = false;
            }

            // Slider properties are bound to the view, so they are assigned on the main thread.
            App.InvokeOnMainThread(() =>
            {
                MaximumValue = max;
                MinimumValue = min;

                if (init)
                {
                    LowerValue = min + 1;
                    UpperValue = max;
                }
            });

            GenerateAppointmentGroups();
        }

        /// <summary>
        /// Mark and sweep over AppointmentGroups: flag every group for removal, reuse or create one
        /// group per day that still has a visible slot, then remove those still flagged. Group
        /// instances on screen are kept rather than rebuilt.
        /// </summary>
        public void GenerateAppointmentGroups()
        {
            // This is a dumb way to control this, but a quick fix nevertheless
            if (System.Threading.Interlocked.Increment(ref _waitingNb) > 2)
            {
                System.Threading.Interlocked.Decrement(ref _waitingNb);
                return;
            }

            lock (_lockGeneration)
            {
                DateTime? previousDate = null;
                foreach(var group in AppointmentGroups)
                {
                    group.ShouldRemove = true;
                }

                AppointmentGroup currentModel = null;
                List<AppointmentGroup> groupsToAdd = new List<AppointmentGroup>();
                // A slot shows when its hour falls in the truncated window or when it is selected,
                // so selections stay visible outside the window; LowerValue 7.6 becomes 7. A new
                // group starts only when the date differs from the previous slot's, so slots are
                // expected in date order.
                foreach (var appointment in _appointments.Where(x => (int)LowerValue <= x.StartDateTime.Hour && x.StartDateTime.Hour < (int)UpperValue || x.IsSelected))
                {
                    var appointmentDate = appointment.StartDateTime.Date;
                    if (!previousDate.HasValue || appointmentDate != previousDate.Value)
                    {
                        currentModel = UpdateOrCreateCurrentGroup(currentModel, appointmentDate, groupsToAdd);
                        previousDate = appointmentDate;
                    }

                    currentModel.Count++;
                    currentModel.Appointments.Add(appointment);
                }

                // Finishes the last day's description, since UpdateOrCreateCurrentGroup only
                // finishes a group when the next date begins.
                currentModel?.SetDescription();

                // Computed under the lock; new groups live only in groupsToAdd, so they can never
                // be in this list.
                var toRemove = AppointmentGroups.Where(x => x.ShouldRemove).ToList();

                // AppointmentGroups raises collection change notifications, so additions and
                // removals are applied on the main thread.
                App.InvokeOnMainThread(() =>
                {
                    RefreshAppointmentGroups(groupsToAdd, toRemove);
                });

                System.Threading.Interlocked.Decrement(ref _waitingNb);
            }
        }

        /// <summary>
        /// Finishes the previous group's description, then looks up the day in AppointmentGroups.
        /// An existing group is reset and refilled in place; a missing one is created and queued in
        /// groupsToAdd. Either way it is unflagged so the sweep keeps it.
        /// </summary>
        private AppointmentGroup UpdateOrCreateCurrentGroup(AppointmentGroup currentGroup, DateTime appointmentDate, ICollection<AppointmentGroup> groupsToAdd)
        {
            currentGroup?.SetDescription();

            currentGroup = AppointmentGroups.FirstOrDefault(x => x.Date == appointmentDate);
            if (currentGroup == null)
            {
                currentGroup = new AppointmentGroup
                {
                    Date = appointmentDate
                };

                groupsToAdd.Add(currentGroup);
            }
            else
            {
                currentGroup.Reset();
            }

            currentGroup.ShouldRemove = false;

            return currentGroup;
        }

        /// <summary>
        /// Runs SendAsync on a thread-pool thread and returns its result.
        /// </summary>
        public async Task<bool> Send()
        {
            return await Task.Run(SendAsync);
        }

        /// <summary>
        /// Returns false with a message when offline or when the web service reports failure; true
        /// once the appointment is created and the local repository refreshed.
        /// </summary>
        public async Task<bool> SendAsync()
        {
            WorkInProgress = true;
            try
            {
                var hasNetwork = MobileUnity.Resolve<IConnectivity>().IsConnected;
                if (!hasNetwork)
                {
                    MessageBox.SetMessage(MessageType.Warning, "Connectez vous à internet");
                    return false;
                }

                // Clears earlier messages and pauses briefly before building the request.
                MessageBox.Reset();

                await Task.Delay(100);

                // Copies the patient again because replacing NewRdvModel through its setter does
                // not carry the patient over.
                NewRdvModel.Patient = Patient;
                
                var restService = MobileUnity.Resolve<IAppointmentWebService>();
                ApiResult = await restService.New(NewRdvModel);
                // Success is read from the service's IsSuccess rather than from ApiResult, and the
                // service itself is handed to MessageBox to describe the error.
                if (!restService.IsSuccess)
                {
                    MessageBox.SetMessage(restService);

                    return false;
                }

                // The refresh result is not checked, so true is returned once creation succeeded.
                await _appointmentRepository.Refresh();

                return true;
            }
            finally
            {
                WorkInProgress = false;
            }
        }

        /// <summary>
        /// After clearing the flags, UpdateSelectedSlots rebuilds an empty selection and sets
        /// NewSlot false; Slots is then nulled instead of left as an empty array.
        /// </summary>
        public void UnSelectSlots()
        {
            foreach (var model in _appointments.Where(x => x.IsSelected))
            {
                model.IsSelected = false;
            }

            UpdateSelectedSlots();
            NewRdvModel.Slots = null;
        }

        /// <summary>
        /// Builds fresh day groups for the selected slots only, separate from AppointmentGroups,
        /// finishing each with SetDescription and UpdateUi. selectedSlots is a deferred query,
        /// enumerated once for the groups and again for the ids, both reading the current flags.
        /// </summary>
        public void UpdateSelectedSlots()
        {
            DateTime? previousDate = null;

            AppointmentGroup currentModel = null;
            var groups = new List<AppointmentGroup>();
            var selectedSlots = _appointments.Where(x => x.IsSelected);
            foreach (var appointment in selectedSlots)
            {
                var appointmentDate = appointment.StartDateTime.Date;
                if (!previousDate.HasValue || appointmentDate != previousDate.Value)
                {
                    currentModel?.SetDescription();
                    currentModel?.UpdateUi();
                    currentModel = new AppointmentGroup
                    {
                        Date = appointmentDate
                    };

                    groups.Add(currentModel);
                    previousDate = appointmentDate;
                }

                currentModel.Count++;
                currentModel.Appointments.Add(appointment);
            }

            currentModel?.SetDescription();
            currentModel?.UpdateUi();

            SelectedAppointments = groups;
            // Slot ids are sent as strings, e.g. selected ids 12 and 40 give "12" and "40".
            NewRdvModel.Slots = selectedSlots.Select(x => x.Id.ToString()).ToArray();
            NewRdvModel.NewSlot = false;
        }

        /// <summary>
        /// Switches the request to a custom time: NewSlot true, no listed slots, StartHour in hours
        /// and minutes, so 14:05 becomes "14:05". The single synthetic appointment is built from
        /// NewRdvModel.Date plus NewSlotTime, so the date must be set beforehand; it is shown as
        /// the selection but never added to _appointments.
        /// </summary>
        public void UpdateNewSlot()
        {
            NewRdvModel.NewSlot = true;
            NewRdvModel.Slots = null;
            NewRdvModel.StartHour = NewSlotTime.ToString("hh':'mm");
            var node = new AppointmentGroup
            {
                Date = NewRdvModel.Date
            };

            node.Appointments.Add(new Appointment
                                  {
                                      StartDateTime = NewRdvModel.Date.Add(NewSlotTime),
                                      IsSelected = true
                                  });
            node.SetDescription();
            SelectedAppointments = new[] { node };
        }
       
        /// <summary>
        /// Inserts new groups before removing stale ones, so stale groups still count when placing
        /// the new ones by date.
        /// </summary>
        private void RefreshAppointmentGroups(IEnumerable<AppointmentGroup> toAddList, IEnumerable<AppointmentGroup> toRemoveList)
        {
            foreach (var currentGroup in toAddList)
            {
                InsertCurrentGroup(currentGroup);
                currentGroup.UpdateUi();
            }

            AppointmentGroups.RemoveRange(toRemoveList);
        }

        /// <summary>
        /// Keeps AppointmentGroups in date order by inserting after the last group dated on or
        /// before the new one, or at the front if none is. Example: existing Mon and Wed, adding
        /// Tue finds Mon at index 0 and inserts at 1.
        /// </summary>
        private void InsertCurrentGroup(AppointmentGroup currentGroup)
        {
            var lower = AppointmentGroups.LastOrDefault(
                x => x.Date <= currentGroup.Date
            );
            if (lower == null)
            {
                AppointmentGroups.Insert(0, currentGroup);
            }
            else
            {
                var index = AppointmentGroups.IndexOf(lower);
                if (index == -1)
                {
                    AppointmentGroups.Add(currentGroup);
                }
                else
                {
                    AppointmentGroups.Insert(index + 1, currentGroup);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Coloured list item for a motive or an asset; the colour comes from the ConfirmedSlotColors
    /// table keyed by the item's slot colour. A null argument leaves every value at its default, Id
    /// 0 and Text null. Only the constructor's source (Motive or Asset) is set; the selection and
    /// conflict properties start false or zero and are set by callers.
    /// </summary>
    public class ColorLabelViewModel : ViewModelBase
    {
        public ColorLabelViewModel(Motive motive)
        {
            if (motive == null)
            {
                return;
            }

            Id = motive.Id;
            Text = motive.Title;
            Motive = motive;
            Color = MaterialTheme.GetColor(Dictionaries.ConfirmedSlotColors, motive.SlotColor);
        }

        public ColorLabelViewModel(Asset asset)
        {
            if (asset == null)
            {
                return;
            }

            Asset = asset;
            Id = asset.Id;
            Text = asset.Name;
            Color = MaterialTheme.GetColor(Dictionaries.ConfirmedSlotColors, asset.SlotColor);
        }

        public Asset Asset { get; }

        public Motive Motive { get; }

        private int _id;

        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                // Ordinal comparison, so a change of case alone still notifies.
                if (string.Equals(_text, value, StringComparison.Ordinal))
                {
                    return;
                }

                _text = value;
                RaisePropertyChanged(nameof(Text));
            }
        }

        private Color _color;

        public Color Color
        {
            get => _color;
            set
            {
                if (_color == value)
                {
                    return;
                }

                _color = value;
                RaisePropertyChanged(nameof(Color));
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        private bool _bookingConflicts;

        public bool BookingConflicts
        {
            get => _bookingConflicts;
            set
            {
                if (_bookingConflicts == value)
                {
                    return;
                }

                _bookingConflicts = value;
                RaisePropertyChanged(nameof(BookingConflicts));
            }
        }

        private int _conflictsCount;

        public int ConflictsCount
        {
            get => _conflictsCount;
            set
            {
                if(_conflictsCount == value)
                {
                    return;
                }

                _conflictsCount = value;
                RaisePropertyChanged(nameof(ConflictsCount));
            }
        }

        private bool _isConflictedConfirmed;

        public bool IsConflictedConfirmed
        {
            get => _isConflictedConfirmed;
            set
            {
                if (_isConflictedConfirmed == value)
                {
                    return;
                }

                _isConflictedConfirmed = value;
                RaisePropertyChanged(nameof(IsConflictedConfirmed));
            }
        }
    }
}
