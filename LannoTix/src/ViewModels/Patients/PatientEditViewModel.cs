/*
 * Backs the page that creates or edits a patient and that patient's relation to the physician.
 * Initialize runs once: it loads an existing patient and relation through the patient repository,
 * or builds empty ones with default appointment limits, and only then builds the sex options,
 * because selecting one writes into Patient. Bound properties such as SelectedSexOption,
 * CreateAccount and FilterSlots write their values into Patient or Relation, so those objects must
 * exist before the view sets them. Validate packs Patient and Relation into an API model, calls
 * Create or Update, and keeps the returned summary in PatientSummaryFromApi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using Plugin.Connectivity.Abstractions;
using LannoTix.Models.Api;
using LannoTix.Models.Db;

namespace LannoTix.ViewModels.Patients
{
    public class PatientEditViewModel : PageViewModelBase
    {
        private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();

        private readonly ParametersRepository _parametersRepository = MobileUnity.Resolve<ParametersRepository>();
        private SexOption _selectedSexOption;
        /// <summary>
        /// Holds the id passed to Initialize. Zero sends the save through Create, and any other
        /// value sends it through Update.
        /// </summary>
        private int _patientId;
        /// <summary>
        /// Set on the first Initialize call, so later calls return before reloading and keep the
        /// values already bound.
        /// </summary>
        private bool _isInitialized;
        private bool _createAccount;
        private bool _filterSlots;
        private bool _showRelationInformation;

        public PatientEditViewModel()
        {
            // Placeholder title for a new patient. InitializePatient replaces it with the
            // patient's last and first name.
            Title = "Nouveau patient";
        }

        public async Task Initialize(int patientId)
        {
            // The offline warning is shown on every call, even when the guard below then returns
            // early. It does not stop initialization.
            if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
            {
                MessageBox.SetMessage(MessageType.Waiting, "Connectez vous à internet avant de valider votre patient", true);
            }

            if (_isInitialized)
                return;

            _isInitialized = true;
            _patientId = patientId;

            if (patientId == 0)
            {
                await InitializeNewPatient();
            }
            else
            {
                await InitializePatient(patientId);
            }

            // Raised explicitly because, for an existing patient, IsNewPatient is set from false
            // to false, and in that case its setter raises nothing.
            RaisePropertyChanged(nameof(HasAccountInformation));
            // SetOptions must come after Patient is assigned, because selecting the initial sex
            // option writes into Patient.IsGenderMale.
            SetOptions();
        }

        private async Task InitializePatient(int patientId)
        {
            IsNewPatient = false;
            var relation = await _patientRepository.One(patientId);
            // A missing relation or patient falls back to the new-patient path, so Patient and
            // Relation are not left null here.
            if (relation?.Patient == null)
            {
                await InitializeNewPatient();
                return;
            }

            Patient = relation.Patient;
            Relation = relation;
            // Relation details start visible only when the patient already has a non-empty
            // ApplicationUserId.
            ShowRelationInformation = !string.IsNullOrEmpty(Patient.ApplicationUserId);
            Title = Patient.LastName + " " + Patient.FirstName;
            // Goes through the FilterSlots setter, which writes the value back into Relation, so
            // Relation has to be assigned first, as it is above.
            FilterSlots = Relation.FilterSlots;
        }

        private async Task InitializeNewPatient()
        {
            IsNewPatient = true;
            Patient = new Patient();
            Relation = new PhysicianPatientRelation();
            await SetDefaultParameters();
        }

        #region IsNewPatient

        private bool _isNewPatient;

        public bool IsNewPatient
        {
            get => _isNewPatient;
            set
            {
                if (_isNewPatient == value)
                    return;
                _isNewPatient = value;
                // HasAccountInformation is derived from this flag, so it is raised along with it.
                RaisePropertyChanged(nameof(HasAccountInformation));
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Patient

        private Patient _patient;

        public Patient Patient
        {
            get => _patient;
            set
            {
                if (Equals(_patient, value))
                    return;
                _patient = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region PatientSummaryFromApi

        private PatientSummary _patientSummaryFromApi;

        public PatientSummary PatientSummaryFromApi
        {
            get => _patientSummaryFromApi;
            set
            {
                if (Equals(_patientSummaryFromApi, value))
                    return;
                _patientSummaryFromApi = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Relation

        private PhysicianPatientRelation _relation;

        public PhysicianPatientRelation Relation
        {
            get => _relation;
            set
            {
                if (Equals(_relation, value))
                    return;
                _relation = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region options/validations

        private List<SexOption> _sexOptions;

        public List<SexOption> SexOptions
        {
            get => _sexOptions;
            set
            {
                if (Equals(SexOptions, value))
                    return;
                _sexOptions = value;
                RaisePropertyChanged();
            }
        }

        public SexOption SelectedSexOption
        {
            get => _selectedSexOption;
            set
            {
                if (Equals(value, _selectedSexOption))
                    return;
                _selectedSexOption = value;
                // Mirrors the choice into the patient, where a null IsMale corresponds to "Non
                // défini". Patient must be non-null when this runs.
                Patient.IsGenderMale = value.IsMale;
                RaisePropertyChanged();
            }
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                RaisePropertyChanged();
            }
        }

        private string _userName;
        public string UserName
        {
            get => _userName;
            set
            {
                if (string.Equals(_userName, value, StringComparison.Ordinal))
                    return;
                _userName = value;
                RaisePropertyChanged();
            }
        }

        private string _mail;
        public string Mail
        {
            get => _mail;
            set
            {
                if (string.Equals(_mail, value, StringComparison.Ordinal))
                    return;
                _mail = value;
                RaisePropertyChanged();
            }
        }

        private DateTime _filterSlotsStart;

        public DateTime FilterSlotsStart
        {
            get => _filterSlotsStart;
            set
            {
                if (DateTime.Equals(_filterSlotsStart, value))
                    return;
                _filterSlotsStart = value;
                RaisePropertyChanged();
            }
        }

        private DateTime _filterSlotsEnd;

        public DateTime FilterSlotsEnd
        {
            get => _filterSlotsEnd;
            set
            {
                if (DateTime.Equals(_filterSlotsEnd, value))
                    return;
                _filterSlotsEnd = value;
                RaisePropertyChanged();
            }
        }

        public bool CreateAccount
        {
            get => _createAccount;
            set
            {
                if (value == _createAccount)
                    return;
                _createAccount = value;
                // Keeps Patient.CreateAccount, which ValidateAsync reads, in step with this flag,
                // and shows or hides the relation details along with it.
                Patient.CreateAccount = value;
                ShowRelationInformation = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowRelationInformation
        {
            get => _showRelationInformation;
            set
            {
                if (value == _showRelationInformation)
                    return;
                _showRelationInformation = value;
                RaisePropertyChanged(nameof(HasAccountInformation));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True for any new patient. For an existing patient it is true only while relation details
        /// are shown, and both setters it depends on raise it.
        /// </summary>
        public bool HasAccountInformation => IsNewPatient || ShowRelationInformation;

        public bool FilterSlots
        {
            get => _filterSlots;
            set
            {
                if (value == _filterSlots)
                    return;
                _filterSlots = value;
                // Writes through to Relation, so the flag travels inside the API model that
                // ValidateAsync builds from Relation.
                Relation.FilterSlots = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        public async Task<bool> Validate()
        {
            // Runs the whole save on a thread-pool thread. The result is true only when the API
            // call succeeded and returned a summary.
            return await Task.Run(ValidateAsync);
        }

        private async Task<bool> ValidateAsync()
        {
            // A save already in progress makes this call return false at once, before the try
            // block, so the finally block below does not run for it.
            if (IsBusy)
                return false;
            try
            {
                // If this check returns false, the method returns false, and the finally block
                // still releases ValidationSemaphore and clears IsBusy.
                if (!await VerificationAndLock())
                    return false;

                var patientToUpdate = new PatientEditModelApi(Patient, Relation);
                // Hours use the 24-hour HH:mm format, so a 14:05 start becomes "14:05". A new
                // patient sends mail and hours only when an account is being created. An existing
                // patient sends hours only when linked to a user account with slot filtering on.
                if (IsNewPatient)
                {
                    if (Patient.CreateAccount)
                    {
                        patientToUpdate.Mail = Mail;
                        patientToUpdate.StartHour = FilterSlotsStart.ToString("HH:mm");
                        patientToUpdate.EndHour = FilterSlotsEnd.ToString("HH:mm");
                    }
                }
                else if (!string.IsNullOrEmpty(Patient.ApplicationUserId) && FilterSlots)
                {
                    patientToUpdate.StartHour = FilterSlotsStart.ToString("HH:mm");
                    patientToUpdate.EndHour = FilterSlotsEnd.ToString("HH:mm");
                }

                var restService = MobileUnity.Resolve<IPatientWebService>();
                // Whether to Create or Update is chosen from the id given to Initialize.
                var resultFromApi = _patientId == 0
                    ? await restService.Create(patientToUpdate)
                    : await restService.Update(patientToUpdate);
                if (!restService.IsSuccess)
                {
                    MessageBox.SetMessage(restService);
                    return false;
                }
                // A successful call with no body still returns false and leaves
                // PatientSummaryFromApi unchanged.
                if (resultFromApi == null)
                {
                    MessageBox.SetMessage(MessageType.Load, "La création a réussi mais la réponse est inattendue.", false);
                    return false;
                }

                PatientSummaryFromApi = resultFromApi;
            }
            finally
            {
                ValidationSemaphore.Release();
                IsBusy = false;
            }

            return true;
        }

        /// <summary>
        /// Fills the relation's weekly and total appointment limits from the physician parameters
        /// cached in UserSettings. If none are cached, it refreshes them through the parameters
        /// repository and reads the cache again. If that refresh fails, both limits fall back to 5.
        /// </summary>
        private async Task SetDefaultParameters()
        {
            var parameters = UserSettings.Current.PhysicianParameters;
            if (parameters != null)
            {
                Relation.AppointmentMaxInAWeek = parameters.AppointmentMaxInAWeekDefault;
                Relation.AppointmentMaxToTake = parameters.AppointmentMaxToTakeDefault;
            }
            else
            {
                var result = await _parametersRepository.Refresh();
                if (result.IsSuccess)
                {
                    parameters = UserSettings.Current.PhysicianParameters;
                    Relation.AppointmentMaxInAWeek = parameters.AppointmentMaxInAWeekDefault;
                    Relation.AppointmentMaxToTake = parameters.AppointmentMaxToTakeDefault;
                }
                else
                {
                    Relation.AppointmentMaxInAWeek = 5;
                    Relation.AppointmentMaxToTake = 5;
                }
            }
        }

        /// <summary>
        /// The three options cover null, false and true, so First below finds a match for any value
        /// of IsGenderMale; for example, an unset value selects "Non défini".
        /// </summary>
        private void SetOptions()
        {
            SexOptions = new List<SexOption>
            {
                new SexOption("Non défini", null),
                new SexOption("Femme", false),
                new SexOption("Homme", true)
            };

            SelectedSexOption = SexOptions.First(x => x.IsMale == Patient.IsGenderMale);
        }
    }
}
