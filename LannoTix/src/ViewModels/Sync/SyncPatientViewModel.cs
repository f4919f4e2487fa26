/*
 * Matches patients read from the engine service against patients in the repository, then sends
 * them to the patient web service in batches. VerifyPatient fills _localPatients and sets RemoteId
 * on each record it links to a repository patient. UpdatePatients, InitializeProgress and both
 * send methods treat RemoteId 0 as new and anything else as updated. Send returns early when
 * _localPatients is null or empty, so it does nothing until VerifyPatient has succeeded. Send
 * posts new records, then updated ones, in chunks of Take, advancing Progress once per chunk. It
 * finally stores the latest modification date in user settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using LannoTix.Interfaces.Sync;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api.Bulk;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Repositories;

namespace LannoTix.ViewModels.Sync
{
    public class SyncPatientViewModel : PageViewModelBase
    {
        /// <summary>
        /// The sorted engine records, with RemoteId set during verification; it is the source both
        /// for the Patients view and for the sends, and stays null until VerifyPatient reaches its
        /// fetch.
        /// </summary>
        private List<Patient> _localPatients;

        private List<Patient> _patients;

        private double _progress;

        private string _progressMessage;

        private bool _showProgress;

        private bool _showResults;

        private bool _showNews = true;

        private bool _showUpdated = true;

        private string _message;

        /// <summary>
        /// The batch size for each web call; InitializeProgress also divides by it to count
        /// batches.
        /// </summary>
        private const int Take = 100;

        private List<PickerItem<SyncStatusFilterEnum>> _filter;

        private PickerItem<SyncStatusFilterEnum> _selectedSyncStatusFilter;

        /// <summary>
        /// _step is the share of the bar per batch and _currentLoop the number of batches started;
        /// InitializeProgress resets both before each Send.
        /// </summary>
        private double _step;
        private int _currentLoop;

        public List<Patient> Patients
        {
            get => _patients;
            set
            {
                if (Equals(Patients, value))
                    return;
                _patients = value;
                RaisePropertyChanged("Patients");
            }
        }

        public double Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                    return;
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        public string ProgressMessage
        {
            get => _progressMessage;
            set
            {
                if (string.Equals(_progressMessage, value, StringComparison.Ordinal))
                    return;
                _progressMessage = value;
                RaisePropertyChanged("ProgressMessage");
            }
        }

        public bool ShowProgress
        {
            get => _showProgress;
            set
            {
                if (_showProgress == value)
                    return;
                _showProgress = value;
                RaisePropertyChanged("ShowProgress");
            }
        }

        public bool ShowResults
        {
            get => _showResults;
            set
            {
                if (_showResults == value)
                    return;
                _showResults = value;
                RaisePropertyChanged("ShowResults");
            }
        }

        public bool ShowNews
        {
            get => _showNews;
            set
            {
                if (_showNews == value)
                    return;
                _showNews = value;
                RaisePropertyChanged("ShowNews");
            }
        }

        public bool ShowUpdated
        {
            get => _showUpdated;
            set
            {
                if (_showUpdated == value)
                    return;
                _showUpdated = value;
                RaisePropertyChanged("ShowUpdated");
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                    return;
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        public SyncVerificationViewModel SyncVerificationViewModel { get; }

        public ObservableCollection<string> Messages
        {
            get => _messages;
            set
            {
                if (Equals(Messages, value))
                    return;
                _messages = value;
                RaisePropertyChanged("Messages");
            }
        }

        public List<PickerItem<SyncStatusFilterEnum>> Filter
        {
            get => _filter;
            set
            {
                if (Equals(Filter, value))
                    return;
                _filter = value;
                RaisePropertyChanged("Filter");
            }
        }

        public PickerItem<SyncStatusFilterEnum> SelectedSyncStatusFilter
        {
            get => _selectedSyncStatusFilter;
            set
            {
                if (Equals(SelectedSyncStatusFilter, value))
                    return;
                _selectedSyncStatusFilter = value;
                RaisePropertyChanged("SelectedSyncStatusFilter");
                // Any change of selection at once recomputes Patients from _localPatients.
                UpdatePatients();
            }
        }

        /// <summary>
        /// The constructor's CollectionChanged handler is attached to this instance only; a
        /// collection later assigned through Messages gets no handler.
        /// </summary>
        private ObservableCollection<string> _messages = new ObservableCollection<string>();

        public SyncPatientViewModel()
        {
            // The child receives Initialize as a callback, and Initialize in turn awaits the
            // child's own Initialize.
            SyncVerificationViewModel = new SyncVerificationViewModel(Initialize);
            // Each change to Messages rebuilds Message as all entries joined by newlines, so
            // Message always shows the whole log.
            Messages.CollectionChanged += (s, e) => Message = string.Join(Environment.NewLine, Messages);
        }

        public async Task Initialize()
        {
            await SyncVerificationViewModel.Initialize();
        }

        public async Task VerifyPatient()
        {
            // This is resolved before the try, so a failure here propagates and IsBusy is never
            // set.
            var bridgeService = MobileUnity.Resolve<IBridgeService>().GetEngineService();

            try
            {
                IsBusy = true;
                var newCount = 0;
                var updateCount = 0;

                var patientRepository = MobileUnity.Resolve<PatientRepository>();
                await patientRepository.Refresh();
                var patientsFromDb = await patientRepository.All();
                var phoneBook = await patientRepository.GetPhoneBook();

                // Engine patients are fetched from this date; it is null when the repository has
                // no relations.
                var maxModificationDate = await GetMaxModificationDate(patientRepository);
                // Sorting by last name, then first name, fixes both the displayed order and which
                // records share a send batch.
                _localPatients = bridgeService.GetPatients(maxModificationDate).OrderBy(x => x.LastName).ThenBy(x => x.FirstName).ToList();

                var newPatients = new List<Patient>();

                foreach (var localPatient in _localPatients)
                {
                    // Exact key: diacritics removed, spaces and hyphens stripped, upper-cased,
                    // first name then last name; e.g. "Jean-Luc" "Le Gall" gives "JEANLUCLEGALL",
                    // and a null part adds nothing.
                    var exactSearch =
                        $"{localPatient.FirstName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper()}{localPatient.LastName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper()}";
                    // First pass: same LocalRef, or an unlinked repository patient (empty
                    // LocalRef) with the same exact key; the first in patientsFromDb order wins,
                    // and when both LocalRefs are null the first comparison is already true.
                    var remotePatient = patientsFromDb.FirstOrDefault(x => x.LocalRef == localPatient.LocalRef || (string.IsNullOrEmpty(x.LocalRef) && x.ExactSearch == exactSearch));
                    if (remotePatient != null)
                    {
                        localPatient.RemoteId = remotePatient.Id;
                        // Writing LocalRef onto the in-memory repository patient removes it from
                        // the empty-LocalRef filters of later iterations, so the fallback passes
                        // link each repository patient at most once.
                        remotePatient.LocalRef = localPatient.LocalRef;
                        updateCount++;
                        continue;
                    }

                    // SearchWithPhone calls methods on FirstName without a null check, so the
                    // phone pass needs a non-null first name as well as at least one number.
                    if (localPatient.PhoneNumbers.Any() && localPatient.FirstName != null)
                    {
                        remotePatient = SearchWithPhone(localPatient, phoneBook, patientsFromDb);
                        if (remotePatient != null)
                        {
                            localPatient.RemoteId = remotePatient.Id;
                            remotePatient.LocalRef = localPatient.LocalRef;
                            updateCount++;
                            continue;
                        }
                    }

                    // Like the exact key, these calls are null-conditional; a record with a null
                    // FirstName or LastName skips the loose-name pass and is treated as new.
                    var localFirstName = localPatient.FirstName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
                    var localLastName = localPatient.LastName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
                    // Loose pass: both names must contain, or be contained in, the repository
                    // patient's upper-cased names; e.g. local "MARIE" matches repository
                    // "ANNEMARIE" both ways round. Only unlinked patients with a non-null
                    // FirstName qualify, and the first such patient is taken.
                    remotePatient = localFirstName == null || localLastName == null ? null : patientsFromDb.Where(x => string.IsNullOrEmpty(x.LocalRef) && x.FirstName != null && (x.FirstNameUpper.Contains(localFirstName) || localFirstName.Contains(x.FirstNameUpper)) &&
                                                              (x.LastNameUpper.Contains(localLastName) || localLastName.Contains(x.LastNameUpper))).ToList()
                        .FirstOrDefault();

                    if (remotePatient != null)
                    {
                        localPatient.RemoteId = remotePatient.Id;
                        remotePatient.LocalRef = localPatient.LocalRef;
                        updateCount++;
                        continue;
                    }

                    newPatients.Add(localPatient);
                    newCount++;
                }

                // The picker labels show the counts from this run's loop.
                Filter = new List<PickerItem<SyncStatusFilterEnum>>
                {
                    new PickerItem<SyncStatusFilterEnum>(SyncStatusFilterEnum.All, "Tous"),
                    new PickerItem<SyncStatusFilterEnum>(SyncStatusFilterEnum.New, $"Nouveaux ({newCount})"),
                    new PickerItem<SyncStatusFilterEnum>(SyncStatusFilterEnum.Updated, $"Mis à jour ({updateCount})")
                };

                // Selecting "All" already sets Patients to the full list through the setter.
                SelectedSyncStatusFilter = Filter.First();

                UpdatePatients();

                ShowResults = true;
            }
            catch (Exception e)
            {
                // Errors appear only in Message and ShowResults is not set; any later change to
                // Messages overwrites this text.
                Message = e.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Tries each local number in order. The phone book maps the number's To9NumbersPhone form
        /// to repository Ids, and the candidates are those unlinked repository patients. A
        /// first-name containment match is preferred, otherwise a candidate with no first name; the
        /// first number that yields either returns it, else the result is null.
        /// </summary>
        private static Patient SearchWithPhone(Patient localPatient, Dictionary<string, List<int>> phoneBook, IEnumerable<Patient> patientsFromDb)
        {
            foreach (var localPatientPhoneNumber in localPatient.PhoneNumbers)
            {
                if (phoneBook.TryGetValue(localPatientPhoneNumber.Phone.To9NumbersPhone(), out var phoneBookPatients))
                {
                    var localFirstName = localPatient.FirstName.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
                    var foundPatients = patientsFromDb.Where(x => string.IsNullOrEmpty(x.LocalRef) && phoneBookPatients.Contains(x.Id)).ToList();

                    var remotePatient = foundPatients.FirstOrDefault(x => x.FirstNameUpper != null && (x.FirstNameUpper.Contains(localFirstName) || localFirstName.Contains(x.FirstNameUpper)));

                    if (remotePatient == null)
                    {
                        remotePatient = foundPatients.FirstOrDefault(x => x.FirstName == null);
                    }

                    if (remotePatient != null)
                    {
                        return remotePatient;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when there are no relations. Otherwise it returns the latest
        /// LocalModificationDateTime, replaced by PatientSyncStartDate when that date is earlier or
        /// when no relation has a date, because a lifted comparison with null is false. If the
        /// start date is null, the result is null too.
        /// </summary>
        private static async Task<DateTime?> GetMaxModificationDate(PatientRepository patientRepository)
        {
            var localPatientRelations = await patientRepository.AllRelations();
            if (localPatientRelations == null || !localPatientRelations.Any())
            {
                return null;
            }

            var localMaxDate = localPatientRelations.Any(x => x.LocalModificationDateTime != null) ? localPatientRelations.Max(x => x.LocalModificationDateTime) : null;
            if (!(localMaxDate >= UserSettings.Current.PatientSyncStartDate))
            {
                localMaxDate = UserSettings.Current.PatientSyncStartDate;
            }

            return localMaxDate;
        }

        /// <summary>
        /// Both toggles flip their flag and recompute Patients, which depends only on
        /// SelectedSyncStatusFilter.
        /// </summary>
        public void ToggleNew()
        {
            ShowNews = !ShowNews;
            UpdatePatients();
        }

        public void ToggleUpdated()
        {
            ShowUpdated = !ShowUpdated;
            UpdatePatients();
        }

        private void UpdatePatients()
        {
            // A null selection shows everything. "All" assigns the same list reference, so the
            // setter's Equals check skips the notification when Patients already holds it.
            if (SelectedSyncStatusFilter == null || SelectedSyncStatusFilter.Key == SyncStatusFilterEnum.All)
            {
                Patients = _localPatients;
            }
            else if (SelectedSyncStatusFilter.Key == SyncStatusFilterEnum.New)
            {
                Patients = _localPatients.Where(x => x.RemoteId == 0).ToList();
            }
            else if (SelectedSyncStatusFilter.Key == SyncStatusFilterEnum.Updated)
            {
                Patients = _localPatients.Where(x => x.RemoteId != 0).ToList();
            }
        }

        public async Task Send()
        {
            if (_localPatients == null || !_localPatients.Any())
            {
                return;
            }

            // Only TaskCanceledException is swallowed; any other exception still runs the finally
            // block and then propagates to the caller.
            try
            {
                ShowProgress = true;
                InitializeProgress();

                // Waits 100 ms after ShowProgress is raised, before the first request.
                await Task.Delay(100);
                // New records go first, matching InitializeProgress, which counts their batches
                // before the updated ones.
                await SendNewPatients();
                await SendUpdatedPatients();
                ProgressMessage = "Synchronisation";

                await MobileUnity.Resolve<PatientRepository>().Refresh(true);
                // The guard above ensures the list is non-empty; the latest modification date of
                // all fetched records is saved as the last sync.
                var localDate = _localPatients.Max(x => x.LocalModificationDateTime);

                UserSettings.Current.VegaLastPatientSync = localDate;
                UserSettings.Current.Save();
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                // The finally block runs on success and on cancellation alike: it shows the final
                // message for two seconds, then hides and resets the bar.
                ProgressMessage = "Terminé";
                await Task.Delay(2000);
                ShowProgress = false;
                Progress = 0;
            }
        }

        private void InitializeProgress()
        {
            ProgressMessage = "Envoi en cours...";
            var newPatientsCount = _localPatients.Count(x => x.RemoteId == 0);

            // Batches are counted with ceiling division; e.g. 250 new gives 3 and 120 updated
            // gives 2, so uc is 5 and _step is 0.2. Every record counts on one side, so a
            // non-empty list gives uc of at least 1.
            var nc = (int) Math.Ceiling(newPatientsCount / (double) Take);

            var updatedPatientsCount = _localPatients.Count(x => x.RemoteId != 0);
            var uc = (int) Math.Ceiling(updatedPatientsCount / (double) Take) + nc;

            _step = 1 / (double) uc;
            _currentLoop = 0;
        }

        private void IncrementProgress()
        {
            _currentLoop++;
            // Progress is raised before each request, so it reaches 1 as the last batch starts.
            Progress = _currentLoop * _step;
        }

        private async Task SendNewPatients()
        {
            ProgressMessage = "Nouveau patients";

            // One model is reused; each loop replaces only Patients, and Physicians holds the
            // single current physician.
            var model = new BulkPatientModel
            {
                Physicians = new[] {UserSettings.Current.OfficePhysicians.Current}
            };
            var skip = 0;
            var newPatients = _localPatients.Where(x => x.RemoteId == 0).ToList();
            while (skip < newPatients.Count)
            {
                // Skip receives the current skip at once, but the Select is deferred, so
                // PatientAdminCreation objects are built only when the sequence is enumerated
                // during the call.
                model.Patients = newPatients.Skip(skip).Take(Take).Select(x => new PatientAdminCreation(x));

                IncrementProgress();
                var patientService = MobileUnity.Resolve<IPatientWebService>();
                var result = await patientService.CreatePatients(model);
                // A failed batch goes to SetServiceErrors and does not stop the loop; the
                // remaining batches are still sent.
                if (patientService.IsSuccess)
                {
                    Messages.Add(result);
                }
                else
                {
                    SetServiceErrors(patientService);
                }

                skip += Take;
            }
        }

        /// <summary>
        /// Same batching as SendNewPatients but calls UpdatePatients, and it leaves ProgressMessage
        /// as the new-patients text.
        /// </summary>
        private async Task SendUpdatedPatients()
        {
            var model = new BulkPatientModel
            {
                Physicians = new[] {UserSettings.Current.OfficePhysicians.Current}
            };
            var skip = 0;
            var updated = _localPatients.Where(x => x.RemoteId != 0).ToList();
            while (skip < updated.Count)
            {
                model.Patients = updated.Skip(skip).Take(Take).Select(x => new PatientAdminCreation(x));

                IncrementProgress();
                var patientService = MobileUnity.Resolve<IPatientWebService>();
                var result = await patientService.UpdatePatients(model);
                if (patientService.IsSuccess)
                {
                    Messages.Add(result);
                }
                else
                {
                    SetServiceErrors(patientService);
                }

                skip += Take;
            }
        }

        private void SetServiceErrors(IPatientWebService serviceBase)
        {
        }
    }
}
