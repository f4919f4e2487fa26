/*
 * Holds one appointment as a model that is stored in a SQLite table, exchanged as JSON under short
 * property keys, and bound to views through PropertyChanged. Every property setter compares the
 * new value with its backing field and raises PropertyChanged only when they differ, so assigning
 * the same value again stays silent. The attributes decide where each member goes: [Ignore] keeps
 * it out of the SQLite table, [JsonIgnore] keeps it out of JSON, and members with neither
 * attribute go to both. The display values Duration, PhysicianName, ReminderPhone and HasPhone are
 * only filled by ComputeDuration, SetPhysician and SetPhoneNumber, so one of those must run before
 * a view reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.DataAccessLayer;
using LannoTix.Interfaces;
using LannoTix.Interfaces.ViewModels;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using Mobile.Core.Extensions;
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace LannoTix.Models
{
    public class Appointment : ModelBaseApi, INotifyPropertyChanged, IHavePhysicianName, IAppointmentSummary
    {

        /// <summary>
        /// The empty constructor leaves every field at its default, which lets SQLite and Json.NET
        /// create instances before they fill in the properties.
        /// </summary>
        public Appointment()
        {

        }


        /// <summary>
        /// Sets only the subject and the time range; Id stays 0, Status keeps its default enum
        /// value and both relation lists stay null until they are assigned.
        /// </summary>
        public Appointment(string subject, DateTime start, DateTime end)
        {
            Subject = subject;
            StartDateTime = start;
            EndDateTime = end;
        }

        private int _id;
        /// <summary>
        /// Serves as the SQLite primary key, so two appointments with the same Id map to the same
        /// row.
        /// </summary>
        [PrimaryKey]
        [JsonProperty(PropertyName = "i")]
        public int Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        private string _subject;
        [JsonProperty(PropertyName = "s")]
        public string Subject
        {
            get => _subject;
            set
            {
                // The static string.Equals is null-safe and compares ordinally, so assigning null
                // over null raises nothing, while a change of letter case does raise.
                if (string.Equals(_subject, value)) return;
                _subject = value;
                OnPropertyChanged();
            }
        }

        private string _description;
        [JsonProperty(PropertyName = "d")]
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value)) return;
                _description = value;
                OnPropertyChanged();
            }
        }

        private bool _canPatientConfirm;
        [JsonProperty(PropertyName = "c")]
        public bool CanPatientConfirm
        {
            get => _canPatientConfirm;
            set
            {
                if (_canPatientConfirm == value) return;
                _canPatientConfirm = value;
                OnPropertyChanged();
            }
        }

        private bool _isLateCancellation;
        [JsonProperty(PropertyName = "lc")]
        public bool IsLateCancellation
        {
            get => _isLateCancellation;
            set
            {
                if (_isLateCancellation == value) return;
                _isLateCancellation = value;
                OnPropertyChanged();
            }
        }

        private bool _isSlotDuplicated;
        [JsonProperty(PropertyName = "sd")]
        public bool IsSlotDuplicated
        {
            get => _isSlotDuplicated;
            set
            {
                if (_isSlotDuplicated == value) return;
                _isSlotDuplicated = value;
                OnPropertyChanged();
            }
        }

        private bool _isPrivate;
        [JsonProperty(PropertyName = "ip")]
        public bool IsPrivate
        {
            get => _isPrivate;
            set
            {
                if (_isPrivate == value) return;
                _isPrivate = value;
                OnPropertyChanged();
            }
        }

        private bool _isBlocked;
        [JsonProperty(PropertyName = "ib")]
        public bool IsBlocked
        {
            get => _isBlocked;
            set
            {
                if (_isBlocked == value) return;
                _isBlocked = value;
                OnPropertyChanged();
            }
        }

        private bool _isAtHome;
        [JsonProperty(PropertyName = "ih")]
        public bool IsAtHome
        {
            get => _isAtHome;
            set
            {
                if (_isAtHome == value) return;
                _isAtHome = value;
                OnPropertyChanged();
            }
        }

        private int _count;
        [JsonProperty(PropertyName = "n")]
        public int Count
        {
            get => _count;
            set
            {
                if (_count == value) return;
                _count = value;
                OnPropertyChanged();
            }
        }

        private bool _hideInAgenda;
        [JsonProperty(PropertyName = "h")]
        public bool HideInAgenda
        {
            get => _hideInAgenda;
            set
            {
                if (_hideInAgenda == value) return;
                _hideInAgenda = value;
                OnPropertyChanged();
            }
        }

        private bool _billReminder;
        [JsonProperty(PropertyName = "b")]
        public bool BillReminder
        {
            get => _billReminder;
            set
            {
                if (_billReminder == value) return;
                _billReminder = value;
                OnPropertyChanged();
            }
        }

        private AppointmentStatus _status;
        [JsonProperty(PropertyName = "sa")]
        public AppointmentStatus Status
        {
            get => _status;
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged();
            }
        }

        private DateTime _startDateTime;
        [JsonProperty(PropertyName = "st")]
        public DateTime StartDateTime
        {
            get => _startDateTime;
            set
            {
                // DateTime equality compares ticks only, so assigning an equal instant that
                // differs only in DateTimeKind raises no notification and keeps the old Kind.
                if (_startDateTime == value) return;
                _startDateTime = value;
                OnPropertyChanged();
            }
        }

        private DateTime _endDateTime;
        [JsonProperty(PropertyName = "et")]
        public DateTime EndDateTime
        {
            get => _endDateTime;
            set
            {
                if (_endDateTime == value) return;
                _endDateTime = value;
                OnPropertyChanged();
            }
        }

        private string _physicianId;
        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId
        {
            get => _physicianId;
            set
            {
                if (string.Equals(_physicianId, value)) return;
                _physicianId = value;
                OnPropertyChanged();
            }
        }

        private List<AppointmentAssetRelation> _assets;
        /// <summary>
        /// Sent in JSON under "ra" but left out of the table by [Ignore], so an appointment read
        /// back from SQLite has this list null until something assigns it.
        /// </summary>
        [JsonProperty(PropertyName = "ra"), Ignore]
        public List<AppointmentAssetRelation> Assets
        {
            get => _assets;
            set
            {
                // List<T> does not override Equals, so this is reference equality: assigning a
                // different list with the same items raises, while adding to the current list
                // raises nothing.
                if (Equals(_assets, value)) return;
                _assets = value;
                OnPropertyChanged();
            }
        }

        private List<MotiveAppointmentRelation> _motives;
        [JsonProperty(PropertyName = "rm"), Ignore]
        public List<MotiveAppointmentRelation> Motives
        {
            get => _motives;
            set
            {
                if (Equals(_motives, value)) return;
                _motives = value;
                OnPropertyChanged();
            }
        }

        private Physician _physician;
        /// <summary>
        /// Excluded from both storage and JSON; set it through SetPhysician so PhysicianName stays
        /// in step with it.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Physician Physician
        {
            get => _physician;
            set
            {
                if (Equals(_physician, value)) return;
                _physician = value;
                OnPropertyChanged();
            }
        }

        private string _reminderPhone;
        [Ignore]
        [JsonIgnore]
        public string ReminderPhone
        {
            get => _reminderPhone;
            set
            {
                if (string.Equals(_reminderPhone, value)) return;
                _reminderPhone = value;
                OnPropertyChanged();
            }
        }

        private bool _hasPhone;
        [Ignore]
        [JsonIgnore]
        public bool HasPhone
        {
            get => _hasPhone;
            set
            {
                if (_hasPhone == value) return;
                _hasPhone = value;
                OnPropertyChanged();
            }
        }

        private string _physicianName;
        [Ignore]
        [JsonIgnore]
        public string PhysicianName
        {
            get => _physicianName;
            set
            {
                if (string.Equals(_physicianName, value)) return;
                _physicianName = value;
                OnPropertyChanged();
            }
        }

        private int? _patientId;
        /// <summary>
        /// Nullable comparison: null to null counts as equal and raises nothing, but null to 0
        /// counts as a change. This value is also the filter GetMobilePhone uses on the database.
        /// </summary>
        [JsonProperty(PropertyName = "paid")]
        public int? PatientId
        {
            get => _patientId;
            set
            {
                if (_patientId == value) return;
                _patientId = value;
                OnPropertyChanged();
            }
        }

        private bool _hasAsset;
        /// <summary>
        /// Stored and serialized as its own flag; nothing in this class derives it from the Assets
        /// list.
        /// </summary>
        [JsonProperty(PropertyName = "ha")]
        public bool HasAsset
        {
            get => _hasAsset;
            set
            {
                if (_hasAsset == value) return;
                _hasAsset = value;
                OnPropertyChanged();
            }
        }

        private bool _hasSentReminder;
        /// <summary>
        /// Has only [JsonIgnore], so it is kept in the SQLite row but never sent or read as JSON.
        /// </summary>
        [JsonIgnore]
        public bool HasSentReminder
        {
            get => _hasSentReminder;
            set
            {
                if (_hasSentReminder == value) return;
                _hasSentReminder = value;
                OnPropertyChanged();
            }
        }

        private DateTime _reminderDate;
        /// <summary>
        /// Same as HasSentReminder: it persists locally in SQLite but stays out of the JSON
        /// payload.
        /// </summary>
        [JsonIgnore]
        public DateTime ReminderDate
        {
            get => _reminderDate;
            set
            {
                if (_reminderDate == value) return;
                _reminderDate = value;
                OnPropertyChanged();
            }
        }


        private Patient _patient;
        /// <summary>
        /// Comes with the JSON payload under "pa" but has no column, so an appointment loaded from
        /// the database has Patient null unless it is set separately. The office path of
        /// SetPhoneNumber reads its PhoneNumbers.
        /// </summary>
        [Ignore]
        [JsonProperty(PropertyName = "pa")]
        public virtual Patient Patient
        {
            get => _patient;
            set
            {
                if (Equals(_patient, value)) return;
                _patient = value;
                OnPropertyChanged();
            }
        }

        private bool _isFromOnline;
        [JsonProperty(PropertyName = "ifo")]
        public bool IsFromOnline
        {
            get => _isFromOnline;
            set
            {
                if (_isFromOnline == value) return;
                _isFromOnline = value;
                OnPropertyChanged();
            }
        }

        private string _duration;
        [Ignore]
        [JsonIgnore]
        public string Duration
        {
            get => _duration;
            set
            {
                if (string.Equals(_duration, value)) return;
                _duration = value;
                OnPropertyChanged();
            }
        }

        private bool _isSelected;
        [Ignore]
        [JsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        private bool _isForOfficeSMS;
        [Ignore]
        [JsonIgnore]
        public bool IsForOfficeSMS
        {
            get { return _isForOfficeSMS; }
            set
            {
                if (_isForOfficeSMS == value) return;
                _isForOfficeSMS = value;
                OnPropertyChanged();
            }
        }

        private int _indexInList;
        /// <summary>
        /// Carries only [Ignore], so it is not stored, yet Json.NET still writes it under the
        /// default key "IndexInList".
        /// </summary>
        [Ignore]
        public int IndexInList
        {
            get => _indexInList;
            set
            {
                if (_indexInList == value) return;
                _indexInList = value;
                OnPropertyChanged();
            }
        }

        private string _officeName;
        [Ignore]
        [JsonIgnore]
        public string OfficeName
        {
            get => _officeName;
            set
            {
                if (string.Equals(_officeName, value)) return;
                _officeName = value;
                OnPropertyChanged();
            }
        }

        private string _officeAddress;
        [Ignore]
        [JsonIgnore]
        public string OfficeAddress
        {
            get => _officeAddress;
            set
            {
                if (string.Equals(_officeAddress, value)) return;
                _officeAddress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The physician must not be null, because its LastName and FirstName are read right away.
        /// The name follows the same "Last First" order as Physician.ToString: for example,
        /// LastName "A" and FirstName "B" give "A B".
        /// </summary>
        public void SetPhysician(Physician physician)
        {
            Physician = physician;

            PhysicianName = $@"{physician.LastName} {physician.FirstName}";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments; the null-conditional invoke does nothing when no one has subscribed.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Writes the minute span as text. For example, 09:00 to 09:45 gives "45 min". Because
        /// TotalMinutes is a double, 90.5 minutes gives "90.5" with a culture-dependent decimal
        /// separator, and an end before the start gives a negative number.
        /// </summary>
        public void ComputeDuration()
        {
            Duration = (EndDateTime - StartDateTime).TotalMinutes + " min";
        }
        /// <summary>
        /// Picks the phone number used for reminders. When isForOffice is false, it queries the
        /// database by PatientId through GetMobilePhone; otherwise it uses the in-memory
        /// Patient.PhoneNumbers. Either way it sets ReminderPhone and HasPhone, and it returns the
        /// chosen entry, or null when none fits.
        /// </summary>
        public async System.Threading.Tasks.Task<PhoneNumber> SetPhoneNumber(bool isForOffice)
        {
            if (!isForOffice)
            {
                return await GetMobilePhone(PatientId);
            }
            // A null Patient or a null PhoneNumbers list leaves phones null, so prioPhone ends up
            // null and the fallback text below applies.
            var phones = Patient?.PhoneNumbers;

            // An entry explicitly typed Mobile is preferred. Only when none exists does it fall
            // back to the first entry whose number passes the IsMobilePhone check.
            var prioPhone = phones?.FirstOrDefault(x => x.PhoneNumberType == PhoneNumberType.Mobile) ?? phones?.FirstOrDefault(x => x.Phone.IsMobilePhone());


            // The fallback text appears only when no entry is chosen. A chosen entry with an empty
            // Phone yields an empty ReminderPhone, because ?? only replaces null, and HasPhone is
            // false in that case too.
            ReminderPhone = prioPhone?.Phone ?? "Pas de portable trouvé";

            HasPhone = !string.IsNullOrEmpty(prioPhone?.Phone);
            return prioPhone;
        }

        /// <summary>
        /// Loads every PhoneNumber row whose PatientId matches, through DbAccessor.Current, then
        /// applies the same Mobile-first priority and sets the same two display properties as the
        /// office path.
        /// </summary>
        private async System.Threading.Tasks.Task<PhoneNumber> GetMobilePhone(int? patientId)
        {
            var phones = await DbAccessor.Current.GetAllAsync<PhoneNumber>(x => x.PatientId == patientId);
            var prioPhone = phones.FirstOrDefault(x => x.PhoneNumberType == PhoneNumberType.Mobile) ?? phones.FirstOrDefault(x => x.Phone.IsMobilePhone());


            ReminderPhone = prioPhone?.Phone ?? "Pas de portable trouvé";

            HasPhone = !string.IsNullOrEmpty(prioPhone?.Phone);
            return prioPhone;
        }
    }
}
