/*
 * Backs a form that adds a patient to, updates, cancels or refuses an existing appointment slot.
 * Initialize loads the appointment from the local repository a single time. It then builds the
 * motive and asset selection lists, sets the title and button text for the chosen action, and
 * creates the EditRdvModel that is later sent to the web service. The many Can* flags are computed
 * from AppointmentAction, Status and IsPrivate, so the setters of those inputs raise change
 * notifications for every flag that depends on them. CheckAppointments asks the server about
 * conflicts for recurring bookings, and Validate completes EditRdvModel and submits it through
 * Edit. SetPatient, CancelPatientSelection, CheckAppointments, Validate and MotiveSelected all
 * dereference EditRdvModel, so Initialize has to run before any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Helpers;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Agenda;
using LannoTix.Models.Db;
using LannoTix.Models.Dto;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.ViewModels.Appointments
{
    public class AppointmentEditViewModel : PageViewModelBase
    {
        public AppointmentEditViewModel()
        {
            // At design time only the placeholder patient name is filled in, and nothing is
            // loaded.
            if (App.IsDesign)
            {
                LoadDesignData();
            }
        }

        /// <summary>
        /// Set in the finally block of Initialize, so it becomes true even when loading throws, and
        /// later calls do nothing in either case.
        /// </summary>
        private bool _isLoaded;
        private readonly AppointmentRepository _appointmentRepository = Mobile.Core.Helpers.MobileUnity.Resolve<AppointmentRepository>();

        public async Task Initialize(int id, AppointmentAction appointmentAction, bool isPrivate)
        {
            // A second call returns at once, even if it passes a different id or action, so the
            // view model keeps the first appointment it loaded.
            if (_isLoaded) return;
            try
            {
                IsBusy = true;
                // For AddPatient the private flag comes from the caller; for every other action it
                // is read from the stored appointment a few lines below.
                if (appointmentAction == AppointmentAction.AddPatient)
                {
                    IsPrivate = isPrivate;
                }
                Appointment = await _appointmentRepository.One(id);
                if (appointmentAction != AppointmentAction.AddPatient)
                {
                    IsPrivate = Appointment.IsPrivate;
                }
                // Must follow the assignment of Appointment, because RefreshMotives passes it to
                // FillAppointment and reads its Motives to preselect entries.
                await RefreshMotives();
                Assets = await AppointmentHelper.GetAllAssetsBooking(Appointment);
                // Assigned after Appointment and IsPrivate, because SetButtonText reads IsPrivate
                // to choose the AddPatient title.
                AppointmentAction = appointmentAction;
                SetButtonText(appointmentAction);
                var editRdvModel = new EditRdvModel(Appointment) { Action = appointmentAction };
                // For a free slot the phone number copied into the model is replaced by a new
                // PhoneNumber instance.
                if (Appointment.Status == AppointmentStatus.Available)
                {
                    editRdvModel.PhoneNumber = new PhoneNumber();
                }
                // The model is assigned before the cancel defaults below are written into it, so
                // those later writes do not go through this setter and raise no notifications.
                EditRdvModel = editRdvModel;

                // CreateNewSlot follows the physician's AddNewSlot setting. The notification lists
                // and delays are copied only when it is true; otherwise they keep whatever the
                // EditRdvModel constructor gave them.
                if (appointmentAction == AppointmentAction.Cancel)
                {
                    var physicianParameters = UserSettings.Current.PhysicianParameters;
                    EditRdvModel.CreateNewSlot = physicianParameters.AddNewSlot;
                    if (EditRdvModel.CreateNewSlot)
                    {
                        EditRdvModel.NotifyAlert = physicianParameters.CancellationNotifyAlertList;
                        EditRdvModel.AlertDelay = physicianParameters.NotifyAlertDelay;
                        EditRdvModel.NotifyQueue = physicianParameters.CancellationNotifyQueueList;
                        EditRdvModel.QueueDelay = physicianParameters.NotifyQueueDelay;
                        EditRdvModel.NotifyOffice = physicianParameters.CancellationNotifyOfficePatient;
                    }
                }
            }
            finally
            {
                // Runs on success and on failure alike, so the busy indicator is always cleared.
                IsBusy = false;
                _isLoaded = true;
            }
        }

        /// <summary>
        /// Supports only AddPatient, Update, Cancel and Unconfirm. Any other action, such as Move,
        /// throws ArgumentOutOfRangeException, and inside Initialize that exception leaves
        /// Appointment loaded and _isLoaded set.
        /// </summary>
        private void SetButtonText(AppointmentAction appointmentAction)
        {
            switch (appointmentAction)
            {
                case AppointmentAction.AddPatient:
                    Title = IsPrivate ? "Ajouter un rendez-vous personnel" : "Prendre un rendez-vous";
                    ButtonText = "Envoyer";
                    break;
                case AppointmentAction.Update:
                    Title = "Modifier un rendez-vous";
                    ButtonText = "Mettre à jour";
                    break;
                case AppointmentAction.Cancel:
                    Title = "Annuler un rendez-vous";
                    ButtonText = "Annuler le rendez-vous";
                    break;
                case AppointmentAction.Unconfirm:
                    Title = "Refuser un rendez-vous";
                    ButtonText = "Refuser";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(appointmentAction), appointmentAction, null);
            }
        }

        private string _buttonText;
        private string _patientName;
        private List<ColorLabelViewModel> _motives;
        private List<ColorLabelViewModel> _assets;
        private EditRdvModel _editRdvModel;
        private AppointmentAction _appointmentAction;
        private Appointment _appointment;
        private bool _isPatientSelected;
        private string _title;
        private bool _isPrivate;
        private IList<AppointmentCheckDTO> _appointmentCheckDtos;
        private string _checkMessage;

        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                if (string.Equals(_buttonText, value, StringComparison.Ordinal)) return;
                _buttonText = value;
                RaisePropertyChanged();
            }
        }

        public string PatientName
        {
            get
            {
                return _patientName;
            }
            set
            {
                if (string.Equals(_patientName, value, StringComparison.Ordinal)) return;
                _patientName = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Motives
        {
            get
            {
                return _motives;
            }
            set
            {
                // List<T> compares by reference here, so assigning a new list with the same
                // contents still raises a notification.
                if (Equals(Motives, value)) return;
                _motives = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Assets
        {
            get
            {
                return _assets;
            }
            set
            {
                if (Equals(Assets, value)) return;
                _assets = value;
                RaisePropertyChanged();
            }
        }

        public EditRdvModel EditRdvModel
        {
            get
            {
                return _editRdvModel;
            }
            private set
            {
                if (Equals(_editRdvModel, value)) return;
                _editRdvModel = value;
                // The private setter raises notifications for the two flags that read the model.
                // Changes made inside the model itself raise nothing from here.
                RaisePropertyChanged(nameof(IsRdvConfirmed));
                RaisePropertyChanged(nameof(CanPatientConfirm));
                RaisePropertyChanged();
            }
        }

        public bool IsRdvConfirmed
        {
            // Reads through to the model and returns false while no model exists.
            get => EditRdvModel?.IsRdvConfirmed ?? false;
            set
            {
                // There is no equality check, so both notifications fire on every assignment. When
                // the model is null, the value is discarded but the notifications are still
                // raised.
                if (EditRdvModel != null) EditRdvModel.IsRdvConfirmed = value;
                RaisePropertyChanged(() => CanPatientConfirm);
                RaisePropertyChanged(() => IsRdvConfirmed);
            }
        }

        public AppointmentAction AppointmentAction
        {
            get
            {
                return _appointmentAction;
            }
            set
            {
                // Raises a notification for every computed flag that reads AppointmentAction, so
                // bound controls update their visibility.
                if (_appointmentAction == value) return;
                _appointmentAction = value;
                RaisePropertyChanged(nameof(CanSelectPatient));
                RaisePropertyChanged(nameof(CanViewPatient));
                RaisePropertyChanged(nameof(CanPatientConfirm));
                RaisePropertyChanged(nameof(CanConfirm));
                RaisePropertyChanged(nameof(CanBlock));
                RaisePropertyChanged(nameof(CanSetAtHome));
                RaisePropertyChanged(nameof(CanCreateSlot));
                RaisePropertyChanged(nameof(CanCancel));
                RaisePropertyChanged(nameof(ConfirmationText));
                RaisePropertyChanged(nameof(CanLateCancel));
                RaisePropertyChanged();
            }
        }

        public Appointment Appointment
        {
            get
            {
                return _appointment;
            }
            set
            {
                // Raises notifications for every member that reads Status or the appointment's
                // dates.
                if (Equals(_appointment, value)) return;
                _appointment = value;
                RaisePropertyChanged(nameof(Status));
                
                RaisePropertyChanged(nameof(CanViewPatient));
                RaisePropertyChanged(nameof(CanSelectPatient));
                RaisePropertyChanged(nameof(CanPatientConfirm));
                RaisePropertyChanged(nameof(CanConfirm));
                RaisePropertyChanged(nameof(CanBlock));
                RaisePropertyChanged(nameof(CanSetAtHome));
                RaisePropertyChanged(nameof(CanCreateSlot));
                RaisePropertyChanged(nameof(CanLateCancel));
                RaisePropertyChanged(nameof(IsStatusAvailable));
                RaisePropertyChanged(nameof(DateFormat));
                RaisePropertyChanged(nameof(HourFormat));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Falls back to Available while no appointment is loaded, so before loading the flags
        /// behave as if the slot were free.
        /// </summary>
        public AppointmentStatus Status => Appointment?.Status ?? AppointmentStatus.Available;

        public bool IsStatusAvailable => Appointment?.Status == AppointmentStatus.Available;

        /// <summary>
        /// Never true when IsPrivate is set. Otherwise it is true while a patient can be selected,
        /// or when the appointment is booked and not private. Example: Update on a Confirmed,
        /// non-private appointment gives true. With no appointment loaded, the second part is
        /// false.
        /// </summary>
        public bool CanViewPatient
            =>
                (CanSelectPatient || (Status != AppointmentStatus.Available && Appointment?.IsPrivate == false)) &&
                !IsPrivate;

        public bool CanSelectPatient
            => AppointmentAction == AppointmentAction.AddPatient && Status == AppointmentStatus.Available;

        /// <summary>
        /// Example: AddPatient with IsRdvConfirmed false gives true; Update on a ToBeConfirmed
        /// appointment gives true; Cancel gives false.
        /// </summary>
        public bool CanPatientConfirm
            =>
                (AppointmentAction == AppointmentAction.AddPatient && !IsRdvConfirmed) ||
                (Status == AppointmentStatus.ToBeConfirmed && AppointmentAction == AppointmentAction.Update);
            
        public bool CanConfirm => AppointmentAction == AppointmentAction.AddPatient
                                  || (AppointmentAction == AppointmentAction.Cancel &&
                                      Status == AppointmentStatus.Confirmed);

        
        public bool CanBlock => Status == AppointmentStatus.Available && AppointmentAction == AppointmentAction.Update;

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, any status other than ToBeConfirmed or
        /// Confirmed gives true for every action. Those two statuses give true only for Update.
        /// Example: Cancel on Available gives true; Cancel on Confirmed gives false.
        /// </summary>
        public bool CanSetAtHome =>
            Status != AppointmentStatus.ToBeConfirmed && Status != AppointmentStatus.Confirmed
            || (Status == AppointmentStatus.ToBeConfirmed || Status == AppointmentStatus.Confirmed) &&
            AppointmentAction == AppointmentAction.Update;

        /// <summary>
        /// Example: Update on a Cancelled appointment gives true; Cancel on a ToBeConfirmed
        /// appointment gives false; Unconfirm on a ToBeConfirmed appointment gives true.
        /// </summary>
        public bool CanCreateSlot
            =>
                (AppointmentAction == AppointmentAction.Update &&
                 (Status == AppointmentStatus.Cancelled || Status == AppointmentStatus.ToBeCancelled ||
                  Status == AppointmentStatus.NotConfirmed)) ||
                (AppointmentAction == AppointmentAction.Cancel && Status == AppointmentStatus.Confirmed) ||
                (AppointmentAction == AppointmentAction.Unconfirm && Status == AppointmentStatus.ToBeConfirmed);

        public bool CanCancel => AppointmentAction == AppointmentAction.Cancel;

        /// <summary>
        /// Uses the cancellation wording only for the Cancel action.
        /// </summary>
        public string ConfirmationText => CanCancel == false ? "Confirmer" : "Confirmer l'annulation";

        /// <summary>
        /// A Cancelled or ToBeCancelled status gives true whatever the action. Otherwise only
        /// Cancel on a Confirmed appointment does.
        /// </summary>
        public bool CanLateCancel
            =>
                (AppointmentAction == AppointmentAction.Cancel && Status == AppointmentStatus.Confirmed) ||
                Status == AppointmentStatus.Cancelled || Status == AppointmentStatus.ToBeCancelled;


        public bool IsPatientSelected
        {
            get
            {
                return _isPatientSelected;
            }
            set
            {
                if (_isPatientSelected == value) return;
                _isPatientSelected = value;
                RaisePropertyChanged();
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Null until an appointment is loaded. Otherwise it gives the weekday, day number and
        /// month name in the culture supplied by CultureInfoExtension.
        /// </summary>
        public string DateFormat => Appointment?.StartDateTime.ToString("dddd d MMMM",
            Mobile.Core.Extensions.CultureInfoExtension.DateTimeUpperCase);

        /// <summary>
        /// Uses 24-hour times with no leading zero, for example "9:05 - 9:30".
        /// </summary>
        public string HourFormat
            =>
                Appointment != null
                    ? $"{Appointment.StartDateTime:H:mm} - {Appointment.EndDateTime:H:mm}"
                    : null;

        private void LoadDesignData()
        {
            PatientName = "Daniel Enilorac";
        }

        public bool IsPrivate
        {
            get
            {
                return _isPrivate;
            }
            set
            {
                if (_isPrivate == value) return;
                _isPrivate = value;
                RaisePropertyChanged(nameof(CanViewPatient));
                RaisePropertyChanged();
            }
        }

        public IList<AppointmentCheckDTO> AppointmentCheckDtos
        {
            get
            {
                return _appointmentCheckDtos;
            }
            set
            {
                if (Equals(AppointmentCheckDtos, value)) return;
                _appointmentCheckDtos = value;
                RaisePropertyChanged();
            }
        }

        public string CheckMessage
        {
            get
            {
                return _checkMessage;
            }
            set
            {
                if (string.Equals(_checkMessage, value, StringComparison.Ordinal)) return;
                _checkMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Null motives are dropped. A motive is preselected when the appointment's Motives holds
        /// an entry whose MotiveId equals its Id; when Motives is null, nothing is selected. The
        /// list is sorted by Text.
        /// </summary>
        private async Task RefreshMotives()
        {
            var motiveRepository = Mobile.Core.Helpers.MobileUnity.Resolve<MotiveRepository>();
            var motives = await motiveRepository.Refresh(false);
            await motiveRepository.FillAppointment(Appointment);
            this.Motives =
                motives.Where(x => x != null)
                    .Select(x =>
                    {
                        var m = new ColorLabelViewModel(x)
                        {
                            IsSelected = Appointment.Motives?.Any(y => x.Id == y.MotiveId) == true
                        };
                        return m;
                    })
                    .OrderBy(x => x.Text)
                    .ToList();
        }

        /// <summary>
        /// Shows the name as last name then first name, records the patient id, and marks the
        /// patient as existing rather than new.
        /// </summary>
        public void SetPatient(Patient patient)
        {
            PatientName = patient.LastName + " " + patient.FirstName;
            EditRdvModel.PatientId = patient.Id;
            EditRdvModel.IsNewPatient = false;
            IsPatientSelected = true;
        }

        /// <summary>
        /// Clears the name and the patient id. IsNewPatient is left as it was.
        /// </summary>
        public void CancelPatientSelection()
        {
            PatientName = string.Empty;
            EditRdvModel.PatientId = null;
            IsPatientSelected = false;
        }

        /// <summary>
        /// The message is cleared first. The method then returns quietly when offline or when the
        /// booking is not recurring, and in that case AppointmentCheckDtos keeps its previous
        /// value.
        /// </summary>
        public async Task CheckAppointments()
        {
            CheckMessage = null;
            if (Mobile.Core.Helpers.MobileUnity.Resolve<IConnectivity>().IsConnected == false) return;
            if (EditRdvModel.IsRecurring == false) return;
            var appointmentApi = Mobile.Core.Helpers.MobileUnity.Resolve<IAppointmentWebService>();
            var result = await appointmentApi.CheckAppointment(Appointment, EditRdvModel.RecurrenceCount);
            if (appointmentApi.IsSuccess)
            {
                // The same array is stored on the view model and on EditRdvModel, so the check
                // results go out with the next Validate.
                AppointmentCheckDtos = result.Results?.ToArray();
                EditRdvModel.RecurrenceCheck = AppointmentCheckDtos;
                CheckMessage = "Jusqu'au " + result.EndDate;
                // Adds the conflict count to the end date. Example: NbConflicts 3 gives "Jusqu'au
                // <date> : 3 conflits". A count of zero adds nothing.
                switch (result.NbConflicts)
                {
                    case 1:
                        CheckMessage += " : 1 conflit";
                        return;
                    case int n when n > 1:
                        CheckMessage += $" : {n} conflits";
                        return;
                }
            }
            else
            {
                CheckMessage = "L'application n'a pas pu vérifier les rendez-vous.";
            }
        }

        /// <summary>
        /// Returns false while busy. After that check, the finally block releases
        /// ValidationSemaphore and clears IsBusy on every path, including when VerificationAndLock
        /// returns false.
        /// </summary>
        public async Task<bool> Validate()
        {
            if (IsBusy) return false;
            try
            {
                var isConnected = await VerificationAndLock();
                if (!isConnected) return false;
                EditRdvModel.ConsolidateBeforeSending();
                // The private flag is forced on the outgoing appointment only for a new private
                // booking, and only after ConsolidateBeforeSending has run.
                if (AppointmentAction == AppointmentAction.AddPatient && IsPrivate)
                {
                    EditRdvModel.Appointment.IsPrivate = true;
                }
                // Every motive and asset is sent with its IsSelected state, unselected ones
                // included, and the Handle flags are set to true alongside them.
                EditRdvModel.HandleAssets = true;
                EditRdvModel.HandleMotives = true;
                EditRdvModel.Motives =
                    Motives.Select(x => new MotiveSelectionApi() {Id = x.Id, IsSelected = x.IsSelected}).ToList();
                EditRdvModel.Assets =
                    Assets.Select(x => new AssetSelectionApi() {Id = x.Id, IsSelected = x.IsSelected}).ToList();

                IAppointmentWebService apiService = Mobile.Core.Helpers.MobileUnity.Resolve<IAppointmentWebService>();
                // The return value of Edit is not used; success and the user message come from
                // SetMessageAndReturn, which reads the service.
                await apiService.Edit(EditRdvModel);
                return SetMessageAndReturn(apiService);
            }
            finally
            {
                ValidationSemaphore.Release();
                IsBusy = false;
            }

        }

        /// <summary>
        /// Changes NewDuration only when the motive has UseDuration set and a positive Duration.
        /// Example: UseDuration true and Duration 20 set NewDuration to 20 and return true;
        /// Duration 0 returns false and leaves it unchanged.
        /// </summary>
        public bool MotiveSelected(Motive motive)
        {
            if (motive.UseDuration == false) return false;
            if (motive.Duration <= 0) return false;
            EditRdvModel.NewDuration = motive.Duration;
            return true;
        }

    }
}
