/*
 * Keeps a local database copy of patients, their phone numbers, physician-patient relations and
 * queue filters in step with a patient web service, and mirrors patient changes into the device
 * phone book. Refresh runs every sync through one shared semaphore, skips the call when offline or
 * within ten seconds of the previous attempt, then takes the office or the physician path
 * depending on a user setting. Each path asks the service for changes since the newest stored
 * update date. It bulk-inserts when that date is still default and insert-or-replaces otherwise,
 * then removes records flagged as deleted along with their week-day filters and contacts. The read
 * methods attach phone numbers and search data to patients, build a phone lookup keyed on the last
 * nine characters, and gather queued relations per patient.
 */
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Api.PatientModels;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace LannoTix.Repositories
{
    public class PatientRepository : IRepository
    {
        private readonly DbAccessor _db;
        private readonly IConnectivity _connectivity;

        /// <summary>
        /// Static, so it is shared by every PatientRepository instance; with a count of one, only
        /// one refresh can run at a time across all of them.
        /// </summary>
        private static readonly SemaphoreSlim SemaphorePatient = new SemaphoreSlim(1);

        /// <summary>
        /// Per instance, unlike the semaphore. It starts at MinValue so the first Refresh always
        /// passes the ten-second check.
        /// </summary>
        private DateTime _lastRefresh = DateTime.MinValue;

        public PatientRepository(DbAccessor db, IConnectivity connectivity)
        {
            _db = db;
            _connectivity = connectivity;
        }

        /**
         * Patients
         */

        public async Task<IEnumerable<Patient>> All()
        {
            // Only search data is set here; PhoneNumbers is not loaded, so use AllWithPhones when
            // phones are needed.
            var data = await _db.GetAllAsync<Patient>();
            PopulatePatient(data);
            return data;
        }

        public async Task<IEnumerable<Patient>> AllWithPhones()
        {
            var allPatients = await _db.GetAllAsync<Patient>();
            var allPhones = await _db.GetAllAsync<PhoneNumber>();

            // Loads every phone once and groups them by owner, rather than running one query per
            // patient.
            var phonesByPatientId = allPhones
                .GroupBy(x => x.PatientId)
                .ToDictionary(x => x.Key, x => new ObservableCollection<PhoneNumber>(x));

            // Patients with no stored phone keep whatever PhoneNumbers value they already had.
            foreach (var patient in allPatients)
            {
                if (phonesByPatientId.TryGetValue(patient.Id, out var phones))
                {
                    patient.PhoneNumbers = phones;
                }
            }

            return allPatients;
        }

        public async Task FillPhonesForSearch(IEnumerable<Patient> allPatients)
        {
            var allPhones = await _db.GetAllAsync<PhoneNumber>();

            // in case, we need to adapt old phone, we do it there
            allPhones.ForEach(x => x.Phone = x.Phone.ToPhone());

            var phonesByPatientId = allPhones
                .GroupBy(x => x.PatientId)
                .ToDictionary(x => x.Key, x => new ObservableCollection<PhoneNumber>(x));

            // Mutates the caller's patient objects in place instead of returning new ones.
            foreach (var patient in allPatients)
            {
                if (phonesByPatientId.TryGetValue(patient.Id, out var phones))
                {
                    patient.PhoneNumbers = phones;
                }
            }
        }

        public async Task<IEnumerable<PhoneNumber>> AllPhones()
        {
            return await _db.GetAllAsync<PhoneNumber>();
        }

        /// <summary>
        /// Builds a lookup from a normalized phone to every patient id that uses it. A phone whose
        /// PatientId is null is listed under id 0, and a number stored twice for one patient adds
        /// that id twice.
        /// </summary>
        public async Task<Dictionary<string, List<int>>> GetPhoneBook()
        {
            // one phone, can match serveral patients (ex: mother, child)
            Dictionary<string, List<int>> phoneBook = new Dictionary<string, List<int>>();

            var allPhones = await AllPhones();

            foreach (var phone in allPhones)
            {
                // Phone numbers are run through ToPhone before keying, so differently formatted
                // copies of one number can share an entry.
                var safePhone = phone.Phone.ToPhone();

                // keep only the last 9 digits of long numbers
                if (safePhone.Length >= 9)
                {
                    // For example, a normalized value "33612345678" (11 characters) becomes
                    // "612345678"; values shorter than nine characters are used whole.
                    safePhone = safePhone.Substring(safePhone.Length - 9, 9);
                }

                if (phoneBook.TryGetValue(safePhone, out var list))
                {
                    list.Add(phone.PatientId.GetValueOrDefault());
                }
                else
                {
                    phoneBook.Add(safePhone, new List<int> { phone.PatientId.GetValueOrDefault() });
                }
            }

            return phoneBook;
        }

        public async Task<IEnumerable<PhysicianPatientRelation>> AllRelations()
        {
            return await _db.GetAllAsync<PhysicianPatientRelation>();
        }

        public Task<IWebServiceBase> Refresh()
        {
            // Plain refresh, subject to the ten-second pause.
            return Refresh(false);
        }

        /// <summary>
        /// Force skips the 10-second pause, for a caller that has just changed the patients on the server.
        /// </summary>
        public async Task<IWebServiceBase> Refresh(bool force)
        {
            // we block for every call, so only one call to patient api will be made
            await SemaphorePatient.WaitAsync();

            // The wait comes before the try, so the finally block releases only a semaphore that
            // this call actually acquired.
            try
            {
                // if we are not connected, refresh will fail, no need to go further
                // use existing data in db
                if (!_connectivity.IsConnected)
                {
                    // The service is returned without being called, so the caller gets no new
                    // data, and the local tables are left as they are.
                    return MobileUnity.Resolve<IPatientWebService>();
                }
                
                // if we call refresh before finished previous call
                // or each 10 seconds, return existing data
                if (!force && MobileUnity.Resolve<IDateTimeService>().Now - _lastRefresh < new TimeSpan(0, 0, 10))
                {
                    return MobileUnity.Resolve<IPatientWebService>();
                }

                if (UserSettings.Current.SyncOffice)
                {
                    return await RefreshOfficePatients();
                }

                return await RefreshPhysicianPatients();
            }

            finally
            {
                // The timestamp is updated on every exit, including the offline and paused early
                // returns and failed syncs. Unforced calls arriving less than ten seconds apart
                // therefore keep extending the pause.
                _lastRefresh = MobileUnity.Resolve<IDateTimeService>().Now;
                SemaphorePatient.Release();
            }
        }

        private async Task<IPatientWebService> RefreshPhysicianPatients()
        {
            // The newest of the two stored dates is sent as the "changed since" point; both being
            // default means nothing has been synced yet.
            var patientLastUpdatedDate = await _db.GetLastUpdatedDate<Patient>();
            var relationLastUpdatedDate = await _db.GetLastUpdatedDate<PhysicianPatientRelation>();
            var lastUpdate = patientLastUpdatedDate > relationLastUpdatedDate ? patientLastUpdatedDate : relationLastUpdatedDate;

            var patientWebService = MobileUnity.Resolve<IPatientWebService>();

            var relations = await patientWebService.LastRelations(lastUpdate);

            // On a failed call nothing local is touched, and the caller reads IsSuccess on the
            // returned service.
            if (!patientWebService.IsSuccess)
            {
                return patientWebService;
            }

            // A relation is kept when neither it nor its patient is flagged deleted; a relation
            // with no Patient counts as not deleted here.
            var relationToUpdate = relations.Where(x => !x.IsDeleted && x.Patient?.IsDeleted != true).ToArray();
            var relationToDelete = relations.Where(x => x.IsDeleted || x.Patient?.IsDeleted == true).ToArray();

            if (relationToUpdate.Any())
            {
                // With no earlier sync the tables are assumed empty, so plain inserts are used
                // instead of replace-with-cleanup.
                if (lastUpdate == default)
                {
                    await InsertPatients(relationToUpdate);
                }
                else
                {
                    await InsertOrUpdatePatients(relationToUpdate);
                }

                // Contacts are written only after the database rows are stored.
                await AddContacts(relationToUpdate.Select(x => x.Patient));
            }

            if (relationToDelete.Any())
            {
                // Order on removal: patients, then their week-day filters, then the relations
                // themselves, then device contacts.
                await _db.DeleteAllAsync(relationToDelete.Select(x => x.Patient));

                await DeleteFilters(relationToDelete);

                await _db.DeleteAllAsync(relationToDelete);

                await DeleteContacts(relationToDelete.Select(x => x.Patient));
            }

            return patientWebService;
        }

        private async Task<IPatientWebService> RefreshOfficePatients()
        {
            var patientLastUpdatedDate = await _db.GetLastUpdatedDate<Patient>();
            var relationLastUpdatedDate = await _db.GetLastUpdatedDate<PhysicianPatientRelation>();

            // Unlike the physician path, both dates are sent separately, and relations and
            // patients come back as two lists.
            var patientWebService = MobileUnity.Resolve<IPatientWebService>();
            var officePatients = await patientWebService.LastOfficeRelations(patientLastUpdatedDate, relationLastUpdatedDate);

            if (!patientWebService.IsSuccess)
            {
                return patientWebService;
            }

            // Relations are saved before patients; each save gets its own last-updated date to
            // choose between insert and replace.
            await SaveRelations(officePatients.PhysiciansInRelation, relationLastUpdatedDate);
            await SavePatients(officePatients.Patients, patientLastUpdatedDate);

            return patientWebService;
        }

        /// <summary>
        /// Deleting a relation here also deletes its attached Patient row and filters, but not any
        /// device contact.
        /// </summary>
        private async Task SaveRelations(IReadOnlyCollection<PhysicianPatientRelation> relations, DateTime relationLastUpdatedDate)
        {
            var relationToUpdate = relations.Where(x => !x.IsDeleted).ToArray();
            var relationToDelete = relations.Where(x => x.IsDeleted).ToArray();

            if (relationToUpdate.Any())
            {
                // First sync: relations and their filters are inserted in bulk.
                if (relationLastUpdatedDate == default)
                {
                    await _db.InsertAllAsync(relationToUpdate);

                    var weekDayFilters = relationToUpdate.SelectMany(x => x.QueueFilters);

                    if (weekDayFilters != null && weekDayFilters.Any())
                    {
                        await _db.InsertAllAsync(weekDayFilters);
                    }
                }
                else
                {
                    // Later syncs replace existing rows instead of inserting new ones.
                    await _db.InsertOrReplaceAllAsync(relationToUpdate);
                    
                    var weekDayFilters = relationToUpdate.SelectMany(x => x.QueueFilters);

                    if (weekDayFilters != null && weekDayFilters.Any())
                    {
                        await _db.InsertOrReplaceAllAsync(weekDayFilters);
                    }
                }
            }

            if (relationToDelete.Any())
            {
                await _db.DeleteAllAsync(relationToDelete.Select(x => x.Patient));
                await DeleteFilters(relationToDelete);
                await _db.DeleteAllAsync(relationToDelete);
            }
        }

        private async Task SavePatients(IReadOnlyCollection<Patient> patients, DateTime patientLastUpdatedDate)
        {
            // Patients are split by their own deleted flag; deleted ones lose both their database
            // row and their phone-book contact.
            var patientsToUpdate = patients.Where(x => !x.IsDeleted).ToArray();
            var patientsToDelete = patients.Where(x => x.IsDeleted).ToArray();

            if (patientsToUpdate.Any())
            {
                if (patientLastUpdatedDate == default)
                {
                    await InsertPatients(patientsToUpdate);
                }
                else
                {
                    await InsertOrUpdatePatients(patientsToUpdate);
                }

                await AddContacts(patientsToUpdate);
            }

            if (patientsToDelete.Any())
            {
                await _db.DeleteAllAsync(patientsToDelete);
                
                await DeleteContacts(patientsToDelete);
            }
        }

        /// <summary>
        /// Returns the relation with its Patient filled in, or null when either the relation or the
        /// patient row is missing. Only one relation is returned, even though a patient can have
        /// several, as GetQueueList groups them.
        /// </summary>
        public async Task<PhysicianPatientRelation> One(int patientId)
        {
            var physicianRelation = await _db.GetItemAsync<PhysicianPatientRelation>(x => x.PatientId == patientId);

            if (physicianRelation == null)
            {
                return null;
            }

            var patient = await OnePatient(patientId);

            if (patient == null)
            {
                return null;
            }

            physicianRelation.Patient = patient;

            return physicianRelation;
        }

        public async Task<Patient> OnePatient(int patientId)
        {
            var patient = await _db.GetItemAsync<Patient>(x => x.Id == patientId);

            if (patient == null)
            {
                return null;
            }

            var phones = await _db.GetAllAsync<PhoneNumber>(x => x.PatientId == patientId);

            // Phones are loaded before SetSearch is called, so the search data can take them into
            // account.
            patient.PhoneNumbers = new ObservableCollection<PhoneNumber>(phones);
            patient.SetSearch();
            return patient;
        }

        public async Task<bool> HasChildren(int patientId)
        {
            // Counts patients whose ParentId points at this patient; true when at least one
            // exists.
            var count = await _db.CountAsync<Patient>(x => x.ParentId == patientId);
            return count > 0;
        }

        public async Task<List<PatientQueueModel>> GetQueueList()
        {
            var relations = await _db.GetAllAsync<PhysicianPatientRelation>(x => x.IsOnQueue);

            // Sorting comes before grouping so that each patient's list runs newest QueueDate
            // first, because GroupBy keeps source order; relations with a null QueueDate sort
            // last.
            var queues = relations
                .OrderByDescending(x => x.QueueDate)
                .GroupBy(x => x.PatientId)
                .ToDictionary(x => x.Key, x => x.ToList());

            var patientIds = queues.Select(x => x.Key).ToArray();

            // Queued relations whose patient row is missing produce no queue entry.
            var patients = await _db.GetAllAsync<Patient>(x => patientIds.Contains(x.Id));
            var queueList = new List<PatientQueueModel>();
            var filters = await GetQueueFiltersByPatient();
            var settings = UserSettings.Current;
            var physicians = settings.OfficePhysicians?.Physicians;

            foreach (var patient in patients)
            {
                if (queues.TryGetValue(patient.Id, out var relation))
                {
                    // A null QueueDate counts as DateTime's default in MaxCreationDate.
                    // MaxConfirmationDate stays null when no relation has a confirmation.
                    var model = new PatientQueueModel
                    {
                        PatientId = patient.Id,
                        Patient = patient,
                        Relations = relation,
                        MaxCreationDate = relation.Max(y => y.QueueDate.GetValueOrDefault()),
                        MaxConfirmationDate = relation
                            .Where(y => y.LastQueueConfirmation.HasValue)
                            .Max(y => y.LastQueueConfirmation),
                        Motives = relation.Select(x => x.QueueMotive).Where(x => !string.IsNullOrEmpty(x)).Distinct()
                            .ToList(),
                        IsAtHome = relation.Any(x => x.IsAtHome),
                        IsUrgent = relation.Any(x => x.IsUrgent),
                        ShowPhysicians = settings.SyncOffice
                    };
                    // Physician details are attached to relations only in office mode, matching
                    // ShowPhysicians.
                    if(settings.SyncOffice)
                    {
                        foreach (PhysicianPatientRelation pPR in relation)
                        {
                            pPR.SetPhysicianInfo(physicians);
                        }
                    }
                    queueList.Add(model);

                    // Patients without any queue filter keep the model's initial QueueFilters
                    // value; with an entry, the list is at least empty.
                    if (filters.TryGetValue(patient.Id, out var patientFilters))
                    {
                        // Each pass adds the filters of that relation's physician to the list.
                        foreach (var patientRelation in relation)
                        {
                            // Example: relations with physicians 3 and 5, and filters for this
                            // patient of which two belong to physician 3 and one to physician 5.
                            // The first pass yields two filters and the second pass yields three.
                            model.QueueFilters = (model.QueueFilters ?? Enumerable.Empty<WeekDayFilter>())
                                .Concat(patientFilters.Where(x => x.PhysicianId == patientRelation.PhysicianId)).Distinct()
                                .ToList();
                        }
                    }
                }
            }

            return queueList;
        }

        private async Task<Dictionary<int?, WeekDayFilter[]>> GetQueueFiltersByPatient()
        {
            // Only PatientQueue filters are loaded, grouped by their nullable PatientId so that
            // lookups by patient id work.
            return (await _db.GetAllAsync<WeekDayFilter>(x => x.FilterType == FilterType.PatientQueue)).GroupBy(x => x.PatientId).ToDictionary(x => x.Key, x => x.ToArray());
        }

        private async Task InsertOrUpdatePatients(IEnumerable<PhysicianPatientRelation> relation)
        {
            // Existing filters for each relation are cleared before the new ones are written, so a
            // filter the server no longer sends does not linger locally.
            await DeleteFilters(relation);

            await _db.InsertOrReplaceAllAsync(relation);

            var filters = relation.SelectMany(x => x.QueueFilters).ToList();

            if (filters.Any())
            {
                await _db.InsertOrReplaceAllAsync(filters);
            }

            var patients = relation.Select(x => x.Patient);

            await InsertOrUpdatePatients(patients);
        }

        private async Task InsertOrUpdatePatients(IEnumerable<Patient> patients)
        {
            // Patients are replaced, then all of their stored phones are deleted and the current
            // ones inserted. A phone removed on the server disappears locally.
            await _db.InsertOrReplaceAllAsync(patients);

            await DeletePhones(patients);

            var phones = patients.SelectMany(x => x.PhoneNumbers);

            await _db.InsertOrReplaceAllAsync(phones);
        }

        private async Task DeleteFilters(IEnumerable<PhysicianPatientRelation> relations)
        {
            foreach (var relation in relations)
            {
                // One parameterized DELETE per relation, matching on the patient and physician
                // pair.
                await _db.ExecuteAsync("DELETE FROM [WeekDayFilter] " +
                                      "WHERE PatientId = ? AND PhysicianId = ?", relation.PatientId, relation.PhysicianId);
            }
        }

        /// <summary>
        /// First-sync variant: relations, filters, patients and phones are inserted without
        /// clearing anything first.
        /// </summary>
        private async Task InsertPatients(IEnumerable<PhysicianPatientRelation> relation)
        {
            await _db.InsertAllAsync(relation);
            var filters = relation.SelectMany(x => x.QueueFilters);

            if (filters != null && filters.Any())
            {
                await _db.InsertAllAsync(filters);
            }

            var patients = relation.Select(x => x.Patient);

            await InsertPatients(patients);
        }

        private async Task InsertPatients(IEnumerable<Patient> patients)
        {
            await _db.InsertAllAsync(patients);

            var phones = patients.SelectMany(x => x.PhoneNumbers);

            await _db.InsertAllAsync(phones);
        }

        private async Task DeletePhones(IEnumerable<Patient> patients)
        {
            // The leading -1 keeps the IN list valid when patients is empty. For example, ids 12
            // and 15 produce "IN (-1, 12, 15)", with the integer ids written into the SQL text.
            var ids = new StringBuilder("-1");
            ids = patients.Aggregate(ids, (s, p) => s.Append($", {p.Id.ToString()}"));

            await _db.ExecuteAsync($"DELETE FROM [PhoneNumber] WHERE PatientId IN ({ids})");
        }

        private void PopulatePatient(IEnumerable<Patient> patients)
        {
            // A null sequence is ignored rather than throwing.
            if (patients == null)
            {
                return;
            }
            foreach (var patient in patients)
            {
                patient.SetSearch();
            }
        }

        /**
         * Phonebook
         */

        public async Task AddContacts(IEnumerable<Patient> patients)
        {
            // Nothing is written to the phone book unless sync is set to Automatic and both
            // contact permissions are granted.
            if (UserSettings.Current.PhoneBookSynchronized != PhoneBookSynchronization.Automatic
                || !await HasPermissions())
            {
                return;
            }

            Exception exception = null;

            try
            {
                // The phone-book work runs on a thread-pool task. Any exception from it is caught,
                // reported through LogHelper and not rethrown, so a failing phone book does not
                // fail the database sync.
                await Task.Run(() =>
                {
                    var contactServices = MobileUnity.Resolve<IPhoneBookApi>();

                    if (contactServices == null)
                    {
                        return;
                    }

                    if (!UserSettings.Current.PhoneBookIncludePatientsWithoutPhones)
                    {
                        // Reassigns the captured parameter with a lazy filter, so patients without
                        // phones are left out when the phone-book API enumerates it.
                        patients = patients.Where(x => x.PhoneNumbers?.Any() == true);
                    }
                    contactServices.AddOrUpdateContacts(patients);
                });
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (exception != null)
            {
                await LogHelper.ReportErrorOrSave(exception);
            }
        }

        public async Task DeleteContacts(IEnumerable<Patient> patients)
        {
            // Same gate as AddContacts; deletions are skipped entirely when the gate is closed.
            if (UserSettings.Current.PhoneBookSynchronized != PhoneBookSynchronization.Automatic
                || !await HasPermissions())
            {
                return;
            }

            Exception exception = null;

            try
            {
                await Task.Run(() =>
                {
                    var contactServices = MobileUnity.Resolve<IPhoneBookApi>();

                    if (contactServices == null)
                    {
                        return;
                    }

                    contactServices.DeleteContacts(patients);
                });
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (exception != null)
            {
                await LogHelper.ReportErrorOrSave(exception);
            }
        }

        /// <summary>
        /// Only checks the current status and never prompts the user. It returns false in the SMS
        /// app configuration, or unless both write and read contact access are granted.
        /// </summary>
        private static async Task<bool> HasPermissions()
        {
            if (AppConfig.IsSmsApp)
            {
                return false;
            }

            var status = await Permissions.CheckStatusAsync<Permissions.ContactsWrite>();

            if (status != PermissionStatus.Granted)
            {
                return false;
            }

            status = await Permissions.CheckStatusAsync<Permissions.ContactsRead>();

            if (status != PermissionStatus.Granted)
            {
                return false;
            }

            return true;
        }
    }
}
