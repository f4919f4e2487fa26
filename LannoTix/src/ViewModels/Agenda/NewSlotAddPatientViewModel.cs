/*
 * Gathers the data for a new agenda slot and submits it. The slot is either a personal appointment
 * that needs only a subject, or a patient appointment for an existing or newly entered patient.
 * Date, Time, Duration, UserId and InitializeProperties come from NewSlotViewModel, and Initialize
 * sets the mode and title before delegating to it. DefineNewPatient, SetPatient and
 * CancelPatientSelection move the patient state and keep IsPatientDefined and IsNewPatient
 * consistent. AddPatient validates that state before sending a NewSlotModel built from this view
 * model through the agenda service. CheckAppointments asks the appointment web service about
 * conflicts for a recurring slot, and SelectMotive can take the duration from a chosen motive.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using Mobile.Core.Models.Slots;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Dto;
using LannoTix.Models.Local;
using System;
using Mobile.Core.Completion;
using Mobile.Core.Controls;
using LannoTix.Models.Api.Agenda;
using Plugin.Connectivity.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Interfaces;

namespace LannoTix.ViewModels.Agenda
{

    #region New slot


    public class NewSlotAddPatientViewModel : NewSlotViewModel
    {
        #region Props

        /// <summary>
        /// True once a patient is either chosen or about to be entered. AddPatient refuses a
        /// non-private slot while it is false.
        /// </summary>
        private bool _isPatientDefined;
        public bool IsPatientDefined
        {
            get { return _isPatientDefined; }
            set
            {
                if (_isPatientDefined == value)
                    return;

                _isPatientDefined = value;
                RaisePropertyChanged(nameof(IsPatientDefined));
            }
        }


        /// <summary>
        /// Existing patient picked through SetPatient, and null after CancelPatientSelection.
        /// </summary>
        private Models.Db.Patient _selectedPatient;
        public Models.Db.Patient SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                if (Equals(_selectedPatient, value))
                    return;

                _selectedPatient = value;
                RaisePropertyChanged(nameof(SelectedPatient));
            }
        }


        /// <summary>
        /// Display text made of the last name, a space and the first name, and emptied by
        /// CancelPatientSelection.
        /// </summary>
        private string _patientName;
        public string PatientName
        {
            get { return _patientName; }
            set
            {
                if (string.Equals(_patientName, value, StringComparison.Ordinal))
                    return;

                _patientName = value;
                RaisePropertyChanged(nameof(PatientName));
            }
        }

        /// <summary>
        /// Selects the check AddPatient applies: a non-empty LastName for a new patient, a non-null
        /// SelectedPatient otherwise.
        /// </summary>
        private bool _isNewPatient;
        public bool IsNewPatient
        {
            get { return _isNewPatient; }
            set
            {
                if (_isNewPatient == value)
                    return;

                _isNewPatient = value;
                RaisePropertyChanged(nameof(IsNewPatient));
            }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                    return;

                _lastName = value;
                RaisePropertyChanged(nameof(LastName));
            }
        }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                    return;

                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
            }
        }

        private string _address;
        public string Address
        {
            get { return _address; }
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal))
                    return;

                _address = value;
                RaisePropertyChanged(nameof(Address));
            }
        }

        private string _city;

        public string City
        {
            get { return _city; }
            set
            {
                if (string.Equals(_city, value, StringComparison.Ordinal))
                    return;

                _city = value;
                RaisePropertyChanged(nameof(City));
            }
        }


        private string _zipcode;
        public string Zipcode
        {
            get { return _zipcode; }
            set
            {
                if (string.Equals(_zipcode, value, StringComparison.Ordinal))
                    return;

                _zipcode = value;
                RaisePropertyChanged(nameof(Zipcode));
            }
        }


        private string _phone;
        public string Phone
        {
            get { return _phone; }
            set
            {
                if (string.Equals(_phone, value, StringComparison.Ordinal))
                    return;

                _phone = value;
                RaisePropertyChanged(nameof(Phone));
            }
        }


        private string _mail;
        public string Mail
        {
            get { return _mail; }
            set
            {
                if (string.Equals(_mail, value, StringComparison.Ordinal))
                    return;

                _mail = value;
                RaisePropertyChanged(nameof(Mail));
            }
        }

        /// <summary>
        /// Required, as a non-empty string, only for private appointments.
        /// </summary>
        private string _subject;
        public string Subject
        {
            get { return _subject; }
            set
            {
                if (string.Equals(_subject, value, StringComparison.Ordinal))
                    return;

                _subject = value;
                RaisePropertyChanged(nameof(Subject));
            }
        }

        /// <summary>
        /// Summary written by CheckAppointments. It is reset to null at the start of each check and
        /// stays null when the check is skipped.
        /// </summary>
        private string _checkMessage;
        public string CheckMessage
        {
            get { return _checkMessage; }
            set
            {
                if (string.Equals(_checkMessage, value, StringComparison.Ordinal))
                    return;

                _checkMessage = value;
                RaisePropertyChanged(nameof(CheckMessage));
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }


        private bool _isPrivate;
        public bool IsPrivate
        {
            get { return _isPrivate; }
            set
            {
                if (_isPrivate == value)
                    return;

                _isPrivate = value;
                RaisePropertyChanged(nameof(IsPrivate));
            }
        }


        private bool _isRdvConfirmed;
        public bool IsRdvConfirmed
        {
            get { return _isRdvConfirmed; }
            set
            {
                if (_isRdvConfirmed == value)
                    return;

                _isRdvConfirmed = value;
                RaisePropertyChanged(nameof(IsRdvConfirmed));
            }
        }

        /// <summary>
        /// CheckAppointments does nothing unless this is true.
        /// </summary>
        private bool _isRecurring;
        public bool IsRecurring
        {
            get { return _isRecurring; }
            set
            {
                if (_isRecurring == value)
                    return;

                _isRecurring = value;
                RaisePropertyChanged(nameof(IsRecurring));
            }
        }

        private bool _canPatientConfirm;
        public bool CanPatientConfirm
        {
            get { return _canPatientConfirm; }
            set
            {
                if (_canPatientConfirm == value)
                    return;

                _canPatientConfirm = value;
                RaisePropertyChanged(nameof(CanPatientConfirm));
            }
        }

        private bool _sendMail;
        public bool SendMail
        {
            get { return _sendMail; }
            set
            {
                if (_sendMail == value)
                    return;

                _sendMail = value;
                RaisePropertyChanged(nameof(SendMail));
            }
        }

        private bool _sendSms;
        public bool SendSms
        {
            get { return _sendSms; }
            set
            {
                if (_sendSms == value)
                    return;

                _sendSms = value;
                RaisePropertyChanged(nameof(SendSms));
            }
        }

        /// <summary>
        /// Passed to the conflict check together with the start and the duration.
        /// </summary>
        private int _recurrenceCount;
        public int RecurrenceCount
        {
            get { return _recurrenceCount; }
            set
            {
                if (_recurrenceCount == value)
                    return;

                _recurrenceCount = value;
                RaisePropertyChanged(nameof(RecurrenceCount));
            }
        }

       
        /// <summary>
        /// Per-date results of the last successful check, or null when the response carries no
        /// results.
        /// </summary>
        private IList<AppointmentCheckDTO> _appointmentCheckDtos;
        public IList<AppointmentCheckDTO> AppointmentCheckDtos
        {
            get { return _appointmentCheckDtos; }
            set
            {
                if (Equals(_appointmentCheckDtos, value))
                    return;

                _appointmentCheckDtos = value;
                RaisePropertyChanged(nameof(AppointmentCheckDtos));
            }
        }


        #endregion


        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// A new slot starts as confirmed.
        /// </summary>
        public NewSlotAddPatientViewModel()
        {
            IsRdvConfirmed = true;
        }

        public async Task Initialize(DateTime date, bool isPrivate, string userId)
        {
            IsPrivate = isPrivate;
            try
            {
                // IsPrivate is set first because the title is chosen from it.
                Title = IsPrivate ? "Nouveau rendez-vous personnel" : "Ajouter un patient";
                await InitializeProperties(date, userId);
            }
            finally
            {
                // Clears IsBusy even when InitializeProperties throws.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Switches to entering a new patient. SelectedPatient and PatientName keep their values,
        /// but AddPatient then checks LastName instead of SelectedPatient.
        /// </summary>
        public void DefineNewPatient()
        {
            IsPatientDefined = true;
            IsNewPatient = true;
        }

        /// <summary>
        /// Returns to the no-patient state, so AddPatient rejects a non-private slot until another
        /// patient is set.
        /// </summary>
        public void CancelPatientSelection()
        {
            PatientName = string.Empty;
            SelectedPatient = null;
            IsPatientDefined = false;
            IsNewPatient = false;
        }

        /// <summary>
        /// The patient must not be null, since its names are read here. A last name A and a first
        /// name B give the PatientName "A B".
        /// </summary>
        public void SetPatient(Models.Db.Patient patient)
        {
            IsPatientDefined = true;
            SelectedPatient = patient;
            PatientName = $"{patient.LastName} {patient.FirstName}";
            IsNewPatient = false;
        }


        public async Task CheckAppointments()
        {
            CheckMessage = null;
            // Asks the connectivity plugin directly. When offline it returns with CheckMessage
            // already cleared.
            var connectivity = MobileUnity.Resolve<IConnectivity>();
            if (!connectivity.IsConnected)
                return;

            if (!IsRecurring)
                return;

            var appointmentApi = MobileUnity.Resolve<IAppointmentWebService>();
            // Combines the selected day with the selected time of day to get the first occurrence
            // sent for checking.
            var date = Date.Add(Time);
            var response = await appointmentApi.CheckAppointment(date, Duration, RecurrenceCount, UserId);
            if (appointmentApi.IsSuccess)
            {
                AppointmentCheckDtos = response.Results?.ToArray();
                CheckMessage = $"Jusqu'au {response.EndDate}";
                // The suffix follows the conflict count: 0 adds nothing, 1 adds " : 1 conflit",
                // and 3 adds " : 3 conflits".
                var nb = response.NbConflicts;
                if (nb == 1) CheckMessage += " : 1 conflit";
                else if (nb > 1) CheckMessage += string.Format(" : {0} conflits", nb);
            }
            else
                CheckMessage = "L'application n'a pas pu vérifier les rendez-vous.";

        }


        /// <summary>
        /// Validates in a fixed order: the subject for private slots; otherwise a defined patient,
        /// then the last name or the selected patient. Only then come the connectivity and busy
        /// checks. Returns true only when the service reports success.
        /// </summary>
        public async Task<bool> AddPatient()
        {
            if (IsPrivate)
            {
                if (string.IsNullOrEmpty(Subject))
                {
                    MessageBox.SetMessage(MessageType.TopError, "Veuillez ajouter un sujet.", false);
                    return false;
                }
            }
            else
            {
                if (!IsPatientDefined)
                {
                    MessageBox.SetMessage(MessageType.TopError, "Veuillez ajouter un patient.", false);
                    return false;
                }

                if (IsNewPatient)
                {
                    if (string.IsNullOrEmpty(LastName))
                    {
                        MessageBox.SetMessage(MessageType.TopError, "Veuillez saisir le nom de votre patient.",
                            false);
                        return false;
                    }
                }
                else
                {
                    if (SelectedPatient == null)
                    {
                        MessageBox.SetMessage(MessageType.TopError, "Veuillez sélectionner un patient.", false);
                        return false;
                    }
                }

            }

            // Validation runs before this check, so input errors are reported even offline.
            if (!IsConnected)
            {
                MessageBox.SetMessage(MessageType.BottomError, "Connectez vous à internet pour assigner votre semaine.", false);
                return false;
            }

            if (IsBusy)
                return false;

            // Built before IsBusy is set, from the state just validated.
            var model = new NewSlotModel(this);
            try
            {
                IsBusy = true;
                IAgendaService agendaService = MobileUnity.Resolve<IAgendaService>();
                bool isOffice = false;
                // With office sync on and a non-empty UserId, the slot is created for that
                // physician and flagged as an office request.
                if (UserSettings.Current.SyncOffice && !string.IsNullOrEmpty(UserId))
                {
                    isOffice = true;
                    model.PhysicianId = UserId;
                }

                await agendaService.NewSlot(model, isOffice);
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
        /// Applies the motive's duration only when the motive opts in and the duration is positive.
        /// It returns whether Duration was set, so a motive with Duration 0 returns false and
        /// leaves Duration unchanged.
        /// </summary>
        public bool SelectMotive(Models.Db.Motive motive)
        {
            if (motive.UseDuration && motive.Duration > 0)
            {
                Duration = motive.Duration;
                return true;
            }
            return false;
        }
    }

    #endregion

    #region New dispatcher

    /// <summary>
    /// Holds a single notifying date-time value. In the setter, DateTime.Equals resolves to the
    /// static method of the DateTime type even though a property has the same name.
    /// </summary>
    public class NewSlotDispatcherViewModel : ViewModelBase
    {
        private DateTime _dateTime;
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                if (DateTime.Equals(_dateTime, value))
                    return;

                _dateTime = value;
                RaisePropertyChanged(nameof(DateTime));
            }
        }
    }

    #endregion

}
