/*
 * Holds base view-model state shared by appointment models: confirmation flags, messaging
 * switches, the patient link, queue state, a private note and contact fields. Each setter ignores
 * an unchanged value and otherwise raises a change notification through the base class. Confirming
 * an appointment also withdraws the patient's ability to confirm it. The constructor makes sure
 * PhoneNumber starts as an object rather than null.
 */
using LannoTix.Models.Db;
using ModelBase = LannoTix.ViewModels.ViewModelBase;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    /// <summary>
    /// JSON keys run from b to m. They are the wire names, so renaming a property leaves the format
    /// intact, but changing a key breaks it.
    /// </summary>
    public class RdvModelBase : ModelBase
    {
        private bool _isRdvConfirmed;
        private bool _canPatientConfirm;

        /// <summary>
        /// Creating PhoneNumber here means bindings and serialization start with an object;
        /// assigning null later is still accepted.
        /// </summary>
        public RdvModelBase()
        {
            PhoneNumber = new PhoneNumber();
        }

        /// <summary>
        /// Can be set back to true while IsRdvConfirmed is true; only the act of confirming clears
        /// it.
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        public bool CanPatientConfirm
        {
            get => _canPatientConfirm;
            set
            {
                if (value == _canPatientConfirm) return;
                _canPatientConfirm = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "c")]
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

        [JsonProperty(PropertyName = "d")]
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

        [JsonProperty(PropertyName = "e")]
        public bool IsRdvConfirmed
        {
            get => _isRdvConfirmed;
            set
            {
                // Setting true clears CanPatientConfirm before storing the new value, so that
                // notification fires while IsRdvConfirmed still reads false. Setting false leaves
                // CanPatientConfirm alone, so confirming and then unconfirming ends with both
                // flags false.
                if (value == _isRdvConfirmed) return;
                if (value)
                    CanPatientConfirm = false;
                _isRdvConfirmed = value;
                RaisePropertyChanged();
            }
        }

        private bool _sendMail;
        private bool _sendSms;

        [JsonProperty(PropertyName = "f")]
        public Patient Patient
        {
            get => _patient;
            set
            {
                // Compared by reference unless Patient overrides Equals. This class does not keep
                // the Patient object in step with LastName or PhoneNumber.
                if (Equals(_patient, value)) return;
                _patient = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "g")]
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

        [JsonProperty(PropertyName = "h")]
        public bool IsOnQueue
        {
            get => _isOnQueue;
            set
            {
                if (_isOnQueue == value) return;
                _isOnQueue = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "i")]
        public bool DefinePatient
        {
            get => _definePatient;
            set
            {
                if (_definePatient == value) return;
                _definePatient = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "j")]
        public string PrivateNote
        {
            get => _privateNote;
            set
            {
                if (_privateNote == value) return;
                _privateNote = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "k")]
        public string ButtonType
        {
            get => _buttonType;
            set
            {
                if (_buttonType == value) return;
                _buttonType = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "l")]
        public string LastName
        {
            get => _lastName;
            set
            {
                if (_lastName == value) return;
                _lastName = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "m")]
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

        /// <summary>
        /// Each backing field is read and written only by its own property.
        /// </summary>
        private bool _isNewPatient;
        private bool _isOnQueue;
        private bool _definePatient;
        private Patient _patient;
        private string _privateNote;
        private string _buttonType;
        private string _lastName;
        private PhoneNumber _phoneNumber;
    }
}
