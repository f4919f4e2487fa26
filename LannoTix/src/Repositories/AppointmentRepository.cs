/*
 * Keeps a local database copy of appointments in step with a web service and answers the app's
 * appointment queries from that copy. Refresh asks the service for records changed since the last
 * sync time. It inserts unknown appointments, updates known ones, rebuilds their asset and motive
 * relation rows and removes records flagged as deleted. A static id set and a static semaphore are
 * shared by every instance, so overlapping refreshes run one at a time. The query methods read
 * only the local database, filtering by status, physician, patient and date windows built from the
 * current time or from user settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Models.Ui;
using Mobile.Core.Extensions;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.Repositories
{
    public class AppointmentRepository : IRepository
    {
        private readonly DbAccessor _db;
        private readonly IAppointmentWebService _appointmentWebService;
        private readonly IConnectivity _connectivity;
        /// <summary>
        /// Base status list copied by the two status helpers below, which then remove entries
        /// according to user settings.
        /// </summary>
        private static readonly IEnumerable<AppointmentStatus> StatusesToGet = new List<AppointmentStatus>
            {
                AppointmentStatus.Available,
                AppointmentStatus.ToBeConfirmed,
                AppointmentStatus.Confirmed,
                AppointmentStatus.NotConfirmed,
                AppointmentStatus.ToBeCancelled,
                AppointmentStatus.Present,
                AppointmentStatus.Absent,
                AppointmentStatus.InWaitingRoow,
                AppointmentStatus.Cancelled,
                AppointmentStatus.Present,
                AppointmentStatus.InWaitingRoow
            };

        /// <summary>
        /// Static with a count of one, so at most one Refresh across all repository instances
        /// touches the database and the id cache at a time.
        /// </summary>
        private static readonly SemaphoreSlim AppointmentSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Ids of appointments known to be stored locally. It stays null until a first insert or a
        /// non-first refresh loads it from the database, and it is then kept current by inserts and
        /// deletes.
        /// </summary>
        private static HashSet<int> AppointmentIds;

        /// <summary>
        /// Statuses for the current-day view. Available is always removed here, and Cancelled and
        /// NotConfirmed are also removed when the user hides cancelled appointments.
        /// </summary>
        private static IEnumerable<AppointmentStatus> GetStatusesForCurrentDays()
        {
            var result = StatusesToGet.ToList();
            result.Remove(AppointmentStatus.Available);
            if(!UserSettings.Current.HideCancelledAppointments)
                return  result;

            result.Remove(AppointmentStatus.Cancelled);
            result.Remove(AppointmentStatus.NotConfirmed);
            return result;
        }


        /// <summary>
        /// Statuses for the agenda view. Available is removed only when the user hides available
        /// slots, and cancelled ones are handled as in the current-day variant.
        /// </summary>
        private static IEnumerable<AppointmentStatus> GetStatusesForComingDays()
        {
            var result = StatusesToGet.ToList();
            if (UserSettings.Current.HideAvailableAppointments)
                result.Remove(AppointmentStatus.Available);
            if (!UserSettings.Current.HideCancelledAppointments)
                return result;
            result.Remove(AppointmentStatus.Cancelled);
            result.Remove(AppointmentStatus.NotConfirmed);
            return result;
        }
        public AppointmentRepository(
            DbAccessor db,
            IAppointmentWebService appointmentWebService,
            IConnectivity connectivity)
        {
            _db = db;
            _appointmentWebService = appointmentWebService;
            _connectivity = connectivity;
        }


        /// <summary>
        /// Returns the web service object so callers can inspect its outcome. It returns early
        /// without a request when offline, and without saving anything when the request fails.
        /// </summary>
        public async Task<IWebServiceBase> Refresh()
        {
            await AppointmentSemaphore.WaitAsync();
            try
            {
                // Offline: nothing is requested and the stored sync time is left unchanged.
                if (!_connectivity.IsConnected)
                    return _appointmentWebService;
                var userSettings = UserSettings.Current;
                var settings = GlobalSettings.Current;

                // With no stored sync time, DateTime's default value is sent as the starting
                // point, and the run is treated as the first sync.
                var lastSync = userSettings.LastAppointmentSync ?? default(DateTime);
                var isFirstLaunch = !userSettings.LastAppointmentSync.HasValue;

                settings.AddStep($"Appointments request {lastSync:d MMM H:mm:ss}");

                var appointments = await _appointmentWebService.LastFrom(lastSync);

                settings.AddStep("Appointment request ok");

                if (!_appointmentWebService.IsSuccess)
                    return _appointmentWebService;

                // Deleted records are left out here and handled later by DeleteAppointments.
                // Duplicate ids in the response are reduced to one entry each.
                var appointmentToUpdate = appointments
                    .Where(x => !x.IsDeleted)
                    .DistinctBy(x => x.Id)
                    .ToList();


                if (appointmentToUpdate.Any())
                {
                    // On the first sync the local table is taken as empty, so everything is
                    // inserted without checking existing ids.
                    if (isFirstLaunch)
                    {
                        settings.AddMessage("Appointment new sync");
                        await InsertAppointments(appointmentToUpdate);
                    }
                    else
                    {
                        settings.AddMessage("Appointment refresh");
                        // The id set is loaded from the database only once per process. Later
                        // refreshes rely on the inserts and deletes below to keep it accurate.
                        if (AppointmentIds == null)
                        {
                            AppointmentIds = await _db.GetIds<Appointment>();
                            settings.AddStep("Appointment Ids ok");
                        }
                        // Ids not yet stored go through InsertAppointments, which also adds them
                        // to the id set.
                        var insertableAppointments = appointmentToUpdate
                            .Where(x => !AppointmentIds.Contains(x.Id))
                            .DistinctBy(x => x.Id)
                            .ToList();

                        if (insertableAppointments.Any())
                        {
                            await InsertAppointments(insertableAppointments);
                            settings.AddStep("Appointment added");
                        }

                        // Keeps entries whose id is in the set. The set already includes the ids
                        // inserted just above, so those entries pass too.
                        appointmentToUpdate.RemoveAll(x => !AppointmentIds.Contains(x.Id));

                        if (appointmentToUpdate.Any())
                        {
                            // Relation rows are rebuilt after the row update, so the stored
                            // relations match the relation lists on the incoming appointments.
                            await _db.UpdateAllAsync(appointmentToUpdate);
                            await UpdateMotivesAndAssetsRelations(appointmentToUpdate);
                            settings.AddStep("Appointment updated");
                        }
                    }
                }

                // Gets the full response, including deleted records, because it selects the
                // IsDeleted ones itself.
                await DeleteAppointments(lastSync, appointments);
                // An empty response leaves the stored sync time unchanged, so the next request
                // starts from the same point.
                if (!appointments.Any())
                    return _appointmentWebService;
                // The newest modification date among all returned records, deleted ones included,
                // becomes the start of the next request.
                userSettings.LastAppointmentSync =
                    appointments.Max(x => x.LastModificationDate);
                userSettings.Save();
                return _appointmentWebService;
            }
            finally
            {
                AppointmentSemaphore.Release();
            }
        }

        /// <summary>
        /// Writes appointment rows before their asset and motive relation rows, then records the
        /// new ids in the shared set.
        /// </summary>
        private async Task InsertAppointments(List<Appointment> appointmentToUpdate)
        {
            await _db.InsertAllAsync(appointmentToUpdate);
            await _db.InsertAllAsync(appointmentToUpdate.SelectMany(x => x.Assets));
            await _db.InsertAllAsync(appointmentToUpdate.SelectMany(x => x.Motives));
            UpdateAppointmentIds(appointmentToUpdate);
        }
        /// <summary>
        /// Creates the set from these ids when it does not exist yet, otherwise merges them. Ids
        /// already present are ignored.
        /// </summary>
        private static void UpdateAppointmentIds(List<Appointment> appointmentToUpdate)
        {
            if (AppointmentIds == null)
                AppointmentIds = new HashSet<int>(appointmentToUpdate.Select(x => x.Id));
            else
                AppointmentIds.UnionWith(appointmentToUpdate.Select(x => x.Id));
        }

        /// <summary>
        /// Removes relation rows before the appointment rows, then drops the ids from the cached
        /// set if it exists.
        /// </summary>
        private async Task DeleteAppointments(DateTime lastUpdatedDate,
            IEnumerable<Appointment> appointments)
        {
            // On a first sync there is no local data to delete, so deletion flags are ignored.
            if (lastUpdatedDate == default(DateTime))
                return;
            // Lazy query, evaluated again by each later use below.
            var appointmentToDelete = appointments.Where(x => x.IsDeleted);
            if (!appointmentToDelete.Any())
                return;
            await DeleteMotiveAndAssetRelation(appointmentToDelete);
            await _db.DeleteAllAsync<Appointment>(appointmentToDelete);
            AppointmentIds?.ExceptWith(appointmentToDelete.Select(x => x.Id));
        }
        /// <summary>
        /// Replaces rather than merges: every existing relation row for these appointments is
        /// deleted, then the incoming lists are inserted.
        /// </summary>
        private async Task UpdateMotivesAndAssetsRelations(IEnumerable<Appointment> appointments)
        {
            await DeleteMotiveAndAssetRelation(appointments);
            await _db.InsertAllAsync(appointments.SelectMany(x => x.Assets));
            await _db.InsertAllAsync(appointments.SelectMany(x => x.Motives));
        }

        /// <summary>
        /// Issues two parameterized deletes per appointment. Table names come from the relation
        /// type names through nameof.
        /// </summary>
        private async Task DeleteMotiveAndAssetRelation(IEnumerable<Appointment> appointments)
        {
            foreach (var appointment in appointments)
            {
                await _db.ExecuteAsync($"DELETE FROM {nameof(MotiveAppointmentRelation)} Where AppointmentId=?", appointment.Id);
                await _db.ExecuteAsync($"DELETE FROM {nameof(AppointmentAssetRelation)} Where AppointmentId=?", appointment.Id);
            }
        }

        /// <summary>
        /// Every appointment of the patient except open Available slots, newest start first.
        /// </summary>
        public async Task<List<Appointment>> AllForPatient(int patientId)
        {
            var result = await _db.GetAllAsync<Appointment>(
                x => x.Status != AppointmentStatus.Available && x.PatientId == patientId);
            return result.OrderByDescending(x => x.StartDateTime).ToList();
        }

        public async Task<List<Appointment>> AllToComeForPatient(int patientId)
        {
            var now = MobileUnity.Resolve<IDateTimeService>().Now;
            var result = await _db.GetAllAsync<Appointment>(
                x =>
                    x.Status != AppointmentStatus.Available &&
                    x.PatientId == patientId && x.StartDateTime > now);
            return result.OrderByDescending(x => x.StartDateTime).ToList();
        }

        /// <summary>
        /// Uses a count query, so no rows are loaded just to test for existence.
        /// </summary>
        public async Task<bool> PatientHasAppointmentsToCome(int patientId)
        {
            var now = MobileUnity.Resolve<IDateTimeService>().Now;
            var count = await _db.CountAsync<Appointment>(
                x => x.Status != AppointmentStatus.Available && x.PatientId == patientId &&
                     x.StartDateTime > now);
            return count > 0;
        }

        /// <summary>
        /// Counts appointments whose description is neither null nor empty.
        /// </summary>
        public async Task<int> NoteCount(int patientId)
        {
            return await _db.CountAsync<Appointment>(
                x =>
                    x.Status != AppointmentStatus.Available && x.PatientId == patientId &&
                    !string.IsNullOrEmpty(x.Description));
        }

        /// <summary>
        /// Includes appointments with an empty but non-null description, which NoteCount does not
        /// count.
        /// </summary>
        public async Task<List<Appointment>> AllNotesForPatient(int patientId)
        {
            var result = await _db.GetAllAsync<Appointment>(
                x =>
                   x.Status != AppointmentStatus.Available && x.PatientId == patientId && x.Description != null);
            return result.OrderByDescending(x => x.StartDateTime).ToList();
        }

        public async Task<List<Appointment>> AllInPeriod(DateTime from, DateTime to)
        {
            // Overlap test rather than containment. For a window from 10:00 to 11:00, an
            // appointment from 9:30 to 10:15 matches, while one ending exactly at 10:00 does not.
            var result = await _db.GetAllAsync<Appointment>(x => x.StartDateTime < to && x.EndDateTime > from && AppointmentStatusExtension.StatusesAppointmentTaken.Contains(x.Status));
            return result.OrderBy(x => x.StartDateTime).ToList();
        }

        /// <summary>
        /// Day-granular range for one physician. Both ends are widened to whole days, and the
        /// statuses follow the agenda settings.
        /// </summary>
        public async Task<List<Appointment>> All(DateTime from, DateTime to, string userId,
            bool showHidden = false)
        {
            // Example: from 3 Mar 14:00 and to 5 Mar 09:00 select starts from 3 Mar 00:00 up to,
            // but not including, 6 Mar 00:00.
            from = from.Date;
            var tomorrowDate = to.Date.AddDays(1);
            var statuses = GetStatusesForComingDays();
            // With showHidden false, appointments flagged HideInAgenda are also left out.
            var result = showHidden
                ? await _db.GetAllAsync<Appointment>(
                    x => x.StartDateTime >= @from && x.StartDateTime < tomorrowDate &&
                         statuses.Contains(x.Status) && x.PhysicianId == userId)
                : await _db.GetAllAsync<Appointment>(
                    x => x.StartDateTime >= @from && x.StartDateTime < tomorrowDate &&
                         statuses.Contains(x.Status) && !x.HideInAgenda && x.PhysicianId == userId);
            return result.OrderBy(x => x.StartDateTime).ToList();
        }

        /// <summary>
        /// Future open slots for any physician. The start time is passed to the accessor as a
        /// second selector.
        /// </summary>
        public async Task<IEnumerable<Appointment>> NextAvailable()
        {
            var start = MobileUnity.Resolve<IDateTimeService>().Now;
            return await _db.GetAllAsync<Appointment, DateTime>(
                x => x.StartDateTime >= start &&
                     x.Status == AppointmentStatus.Available, x => x.StartDateTime, 0);
        }

        /// <summary>
        /// Future appointments of the current office physician that wait for a confirmation or
        /// cancellation decision, earliest first.
        /// </summary>
        public async Task<List<Appointment>> OnHold()
        {
            var currentUserId = UserSettings.Current.OfficePhysicians.Current;
            var now = MobileUnity.Resolve<IDateTimeService>().Now;
            var result = await _db.GetAllAsync<Appointment>(
                x => x.StartDateTime >= now && x.PhysicianId == currentUserId &&
                     (x.Status == AppointmentStatus.ToBeCancelled ||
                      x.Status == AppointmentStatus.ToBeConfirmed)
            );
            return result.OrderBy(x => x.StartDateTime).ToList();
        }

        /// <summary>
        /// Uses the same predicate as OnHold, so the two must be changed together to keep the count
        /// and the list consistent.
        /// </summary>
        public Task<int> OnHoldCount()
        {
            var currentUserId = UserSettings.Current.OfficePhysicians.Current;
            var now = MobileUnity.Resolve<IDateTimeService>().Now;
            return _db.CountAsync<Appointment>(
                x => x.StartDateTime >= now && x.PhysicianId == currentUserId &&
                     (x.Status == AppointmentStatus.ToBeCancelled ||
                      x.Status == AppointmentStatus.ToBeConfirmed)
            );
        }

        /// <summary>
        /// Today's appointments for every physician, from midnight up to, but not including, the
        /// next midnight.
        /// </summary>
        public async Task<List<Appointment>> GetAppointmentsForCurrentDay()
        {
            var nowDate = MobileUnity.Resolve<IDateTimeService>().Now.Date;
            var tomorrowDate = MobileUnity.Resolve<IDateTimeService>().Now.Date.AddDays(1);

            var statuses = GetStatusesForCurrentDays();

            var result = await _db.GetAllAsync<Appointment>(
                x => x.StartDateTime >= nowDate && x.StartDateTime < tomorrowDate &&
                     statuses.Contains(x.Status));

            return result.OrderBy(x => x.StartDateTime).ToList();
        }

        public async Task<Appointment> One(int appointmentId)
        {
            var result = await _db.GetItemAsync<Appointment>(x => x.Id == appointmentId);
            return result;
        }

        /// <summary>
        /// Per-day counts for one status and physician over the calendar month of date, grouped by
        /// day of month.
        /// </summary>
        public async Task<IEnumerable<DayStatistic>> MonthStatistics(
            DateTime date,
            CalendarStatisticType calendarStatisticType, string userId)
        {
            var month = date.Month;
            // Example: any date in February 2024 gives start 1 Feb and end 1 Mar, since the 29
            // days are counted and one day is added.
            var start = new DateTime(date.Year, month, 1);
            var end = new DateTime(date.Year, month, DateTime.DaysInMonth(date.Year, month))
                .AddDays(1);

            var result = await _db.GetAllAsync<Appointment>(
                x => x.StartDateTime >= start && x.StartDateTime <= end &&
                     x.Status == calendarStatisticType.AppointmentStatus &&
                     x.PhysicianId == userId);
            return result.GroupBy(x => x.StartDateTime.Day)
                .Select(x => new DayStatistic
                {
                    Stat = x.Count(),
                    Day = x.Key
                }).ToList();
        }

        /// <summary>
        /// Like MonthStatistics, but over an arbitrary range, and each group is keyed by full date
        /// so ranges spanning months stay separate.
        /// </summary>
        public async Task<IEnumerable<DayStatistic>> Statistics(DateTime start, DateTime end, AppointmentStatus appointmentStatus, string userId)
        {
            start = start.Date;
            // The end is moved to midnight after the last requested day, so that whole day is
            // included.
            end = end.Date.AddDays(1);

            var result = await _db.GetAllAsync<Appointment>(x => x.StartDateTime >= start && x.StartDateTime <= end && x.Status == appointmentStatus && x.PhysicianId == userId);
            return result.GroupBy(x => x.StartDateTime.Date)
                .Select(x => new DayStatistic
                {
                    Stat = x.Count(),
                    Date = x.Key
                }).ToList();
        }
    }
}
