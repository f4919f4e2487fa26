/*
 * Holds the editable state of one appointment for an edit request: patient identity, date, hour
 * and durations, messaging and notification switches, recurrence and move options, and asset and
 * motive selections. The constructor that takes an Appointment seeds the day, the hour and both
 * durations from the appointment's start and end. It also fixes the initial duration, which
 * NewDuration is compared against to drive ShowDeleteSlots. Every setter returns early on an
 * unchanged value and otherwise raises a change notification, so bindings refresh only on real
 * changes. ConsolidateBeforeSending adjusts flags for new patients, so it has to run after the
 * last user edit.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Mobile.Core.Views;
using LannoTix.Interfaces;
using LannoTix.Models.Db;
using LannoTix.Models.Dto;
using Newtonsoft.Json;
using ModelBase = LannoTix.ViewModels.ViewModelBase;

namespace LannoTix.Models.Api
{
    /// <summary>
    /// Serialized properties use short JSON keys, single letters and then two-character keys such
    /// as a3 or c1. The wire format depends on these keys, not on property names, so each key must
    /// stay unique within the class and unchanged for existing readers.
    /// </summary>
    public class EditRdvModel : PropertyNotification, INotifyFreeSlot
    {
        /// <summary>
        /// Length of the appointment in minutes at construction. It is readonly, so it stays 0 when
        /// the parameterless constructor is used, including when Json.NET builds the object.
        /// </summary>
        private readonly int _initialDuration;
        private int _newDuration;
        private Appointment _appointment;
        private int? _patientId;
        private string _lastName;
        private string _firstName;
        private string _description;
        private bool _isNewPatient;
        private bool _isRdvConfirmed;
        private PhoneNumber _phoneNumber;
        private DateTime _day;
        private string _hour;
        private int _duration;
        private bool _createNewSlot;
        private bool _isAtHome;
        private bool _block;
        private bool _sendMail;
        private bool _sendSms;
        private bool _handleAssets;
        private AppointmentAction _action;
        private string _email;
        private bool _isRecurring;
        /// <summary>
        /// Starts hidden and is recomputed only when NewDuration really changes.
        /// </summary>
        private bool _showDeleteSlots = false;
        /// <summary>
        /// One occurrence by default, for both constructors.
        /// </summary>
        private int _recurrenceCount = 1;
        private IList<AppointmentCheckDTO> _recurrenceCheck;
        /// <summary>
        /// Both swap options start enabled in either constructor, because field initializers run
        /// before any constructor body.
        /// </summary>
        private bool _swapeMove = true;
        private bool _swapePatientRecurrences=true;
        private bool _moveEveryNextAppointmentsAtDate;
        private IList<AppointmentMoveCheckDTO> _moveCheck;
        private bool _handleMotives;
        private List<Agenda.AssetSelectionApi> _assets;
        private List<Agenda.MotiveSelectionApi> _motives;
        private bool _deleteSlots;
        private bool _notifyQueue;
        private NotificationDelay _queueDelay;
        private bool _notifyAlert;
        private NotificationDelay _alertDelay;
        private bool _notifyOffice;
        private string _address;
        private string _city;
        private string _zipcode;

        /// <summary>
        /// The appointment must not be null, since its dates are read at once. Example: a start of
        /// 09:30 and an end of 10:15 give Day at midnight of that date, Hour with 24-hour hours and
        /// minutes of 09:30, and an initial duration of 45.
        /// </summary>
        public EditRdvModel(Appointment appointment)
        {
            Appointment = appointment;
            // A new edit starts confirmed, whatever the state of the passed appointment.
            IsRdvConfirmed = true;
            Day = appointment.StartDateTime.Date;
            Hour = appointment.StartDateTime.ToString("HH:mm");
            // The int cast truncates fractional minutes, so 45.5 becomes 45; an end before the
            // start gives a negative value.
            _initialDuration = (int)(appointment.EndDateTime - appointment.StartDateTime).TotalMinutes;
            // Assignment runs right to left: Duration is set first, then NewDuration. Because
            // NewDuration equals _initialDuration, ShowDeleteSlots stays false.
            NewDuration = Duration = _initialDuration;
            // DeleteSlots starts true only on this path; the parameterless constructor leaves it
            // false.
            DeleteSlots = true;
        }

        /// <summary>
        /// Leaves Appointment null and every other field at its default or initializer value.
        /// Json.NET deserialization goes through here, and NewDuration is then compared against an
        /// initial duration of 0.
        /// </summary>
        public EditRdvModel()
        {
        }

        [JsonProperty(PropertyName = "a")]
        public Appointment Appointment
        {
            get => _appointment;
            set
            {
                // The static Equals compares references unless Appointment overrides Equals; an
                // equal value raises no notification.
                if (Equals(_appointment, value)) return;
                _appointment = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "b")]
        public int? PatientId
        {
            get => _patientId;
            set
            {
                // Nullable comparison treats two nulls as equal, so clearing an id that is already
                // null raises nothing.
                if (_patientId == value) return;
                _patientId = value;
                RaisePropertyChanged();
            }
        }
        [JsonProperty(PropertyName = "c")]
        public string LastName
        {
            get => _lastName;
            set
            {
                // String == is ordinal and case-sensitive, so a change only in case still
                // notifies.
                if (_lastName == value) return;
                _lastName = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "d")]
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (_firstName == value) return;
                _firstName = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "e")]
        public string Description
        {
            get => _description;
            set
            {
                if (_description == value) return;
                _description = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Read by ConsolidateBeforeSending. Changing it does not by itself touch SendMail, SendSms
        /// or the appointment.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public bool IsNewPatient
        {
            get => _isNewPatient;
            set
            {
                if (_isNewPatient == value) return;
                _isNewPatient = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "g")]
        public bool IsRdvConfirmed
        {
            get => _isRdvConfirmed;
            set
            {
                if (_isRdvConfirmed == value) return;
                _isRdvConfirmed = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "h")]
        public PhoneNumber PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (Equals(_phoneNumber, value)) return;
                _phoneNumber = value;
                RaisePropertyChanged();
            }
        }

        #region Rdv Date

        [JsonProperty(PropertyName = "i")]
        public DateTime Day
        {
            get => _day;
            set
            {
                // DateTime equality compares ticks only, so the same value with a different Kind
                // counts as unchanged.
                if (Equals(_day, value)) return;
                _day = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "j")]
        public string Hour
        {
            get => _hour;
            set
            {
                if (_hour == value) return;
                _hour = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// After construction Duration and NewDuration are independent: setting one never updates
        /// the other, and only NewDuration affects ShowDeleteSlots.
        /// </summary>
        [JsonProperty(PropertyName = "k")]
        public int Duration
        {
            get => _duration;
            set
            {
                if (_duration == value) return;
                _duration = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "l")]
        public bool CreateNewSlot
        {
            get => _createNewSlot;
            set
            {
                if (_createNewSlot == value) return;
                _createNewSlot = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "m")]
        public bool IsAtHome
        {
            get => _isAtHome;
            set
            {
                if (_isAtHome == value) return;
                _isAtHome = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "n")]
        public bool Block
        {
            get => _block;
            set
            {
                if (_block == value) return;
                _block = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// Forced to false by ConsolidateBeforeSending when IsNewPatient is true, as is SendSms.
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public bool SendMail
        {
            get => _sendMail;
            set
            {
                if (_sendMail == value) return;
                _sendMail = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "p")]
        public bool SendSms
        {
            get => _sendSms;
            set
            {
                if (_sendSms == value) return;
                _sendSms = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "q")]
        public bool HandleAssets
        {
            get => _handleAssets;
            set
            {
                if (_handleAssets == value) return;
                _handleAssets = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "r")]
        public AppointmentAction Action
        {
            get => _action;
            set
            {
                if (_action == value) return;
                _action = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "s")]
        public string Email
        {
            get => _email;
            set
            {
                if (_email == value) return;
                _email = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "t")]
        public bool IsRecurring
        {
            get => _isRecurring;
            set
            {
                if (_isRecurring == value) return;
                _isRecurring = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// No range check is applied, so 0 or negative counts are stored as given.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public int RecurrenceCount
        {
            get => _recurrenceCount;
            set
            {
                if (_recurrenceCount == value) return;
                _recurrenceCount = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "v")]
        public IList<AppointmentCheckDTO> RecurrenceCheck
        {
            get => _recurrenceCheck;
            set
            {
                // List equality is by reference. Assigning a new list with the same items still
                // notifies, while editing items in place notifies nothing. MoveCheck, Assets and
                // Motives behave the same way.
                if (Equals(RecurrenceCheck, value)) return;
                _recurrenceCheck = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "w")]
        public bool SwapeMove
        {
            get => _swapeMove;
            set
            {
                if (_swapeMove == value) return;
                _swapeMove = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "x")]
        public bool SwapePatientRecurrences
        {
            get => _swapePatientRecurrences;
            set
            {
                if (_swapePatientRecurrences == value) return;
                _swapePatientRecurrences = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "y")]
        public bool MoveEveryNextAppointmentsAtDate
        {
            get => _moveEveryNextAppointmentsAtDate;
            set
            {
                if (_moveEveryNextAppointmentsAtDate == value) return;
                _moveEveryNextAppointmentsAtDate = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "z")]
        public IList<AppointmentMoveCheckDTO> MoveCheck
        {
            get => _moveCheck;
            set
            {
                if (Equals(MoveCheck, value)) return;
                _moveCheck = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "a3")]
        public bool HandleMotives
        {
            get => _handleMotives;
            set
            {
                if (_handleMotives == value) return;
                _handleMotives = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "a4")]
        public List<Agenda.AssetSelectionApi> Assets
        {
            get => _assets;
            set
            {
                // A null list is stored like any other value.
                if (Equals(Assets, value)) return;
                _assets = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "a5")]
        public List<Agenda.MotiveSelectionApi> Motives
        {
            get => _motives;
            set
            {
                if (Equals(Motives, value)) return;
                _motives = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "a6")]
        public bool DeleteSlots
        {
            get => _deleteSlots;
            set
            {
                if (_deleteSlots == value) return;
                _deleteSlots = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "a7")]
        public int NewDuration
        {
            get => _newDuration;
            set
            {
                if (_newDuration == value) return;
                _newDuration = value;
                RaisePropertyChanged();
                // Recomputed after the NewDuration notification, so handlers of that notification
                // still see the old ShowDeleteSlots. Example with an initial 45: a value of 60
                // shows the delete-slots option, while 45 or 30 hides it. After the parameterless
                // constructor, any positive value shows it.
                ShowDeleteSlots = value > _initialDuration;
            }
        }

        [JsonProperty(PropertyName = "b7")]
        public bool NotifyQueue
        {
            get => _notifyQueue;
            set
            {
                if (_notifyQueue == value) return;
                _notifyQueue = value;
                RaisePropertyChanged();
            }
        }

        /// <inheritdoc />
        [JsonProperty(PropertyName = "c3")]
        public NotificationDelay QueueDelay
        {
            get => _queueDelay;
            set
            {
                if (_queueDelay == value) return;
                _queueDelay = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "b8")]
        public bool NotifyAlert
        {
            get => _notifyAlert;
            set
            {
                if (_notifyAlert == value) return;
                _notifyAlert = value;
                RaisePropertyChanged();
            }
        }

        /// <inheritdoc />
        [JsonProperty(PropertyName = "c4")]
        public NotificationDelay AlertDelay
        {
            get => _alertDelay;
            set
            {
                if (_alertDelay == value) return;
                _alertDelay = value;
                RaisePropertyChanged();
            }
        }

        /// <inheritdoc />
        [JsonProperty(PropertyName = "b9")]
        public bool NotifyOffice
        {
            get => _notifyOffice;
            set
            {
                if (_notifyOffice == value) return;
                _notifyOffice = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "b0")]
        public string Address
        {
            get => _address;
            set
            {
                if (_address == value) return;
                _address = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "c1")]
        public string City
        {
            get => _city;
            set
            {
                if (_city == value) return;
                _city = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "c2")]
        public string Zipcode
        {
            get => _zipcode;
            set
            {
                if (_zipcode == value) return;
                _zipcode = value;
                RaisePropertyChanged();
            }
        }

        #region Computed

        /// <summary>
        /// Kept out of JSON and derived from NewDuration. It can also be set directly, but the next
        /// real change of NewDuration overwrites that assignment.
        /// </summary>
        [JsonIgnore]
        public bool ShowDeleteSlots
        {
            get => _showDeleteSlots;
            set
            {
                if (_showDeleteSlots == value) return;
                _showDeleteSlots = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// Does nothing for an existing patient. For a new patient it clears the appointment's
        /// CanPatientConfirm and turns mail and SMS off. Appointment must then be non-null, so a
        /// model built with the parameterless constructor needs Appointment assigned first. Setting
        /// SendMail or SendSms afterwards undoes this.
        /// </summary>
        public void ConsolidateBeforeSending()
        {
            if (!IsNewPatient) return;
            Appointment.CanPatientConfirm = false;
            SendMail = false;
            SendSms = false;
        }
    }
}
