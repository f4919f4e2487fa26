/*
 * Syncs notifications from a web service into the local database and serves filtered, paged
 * notification lists from it. Refresh fetches changes since the newest stored date, stores live
 * items and deletes the items the server flags as deleted, all under a process-wide lock. The read
 * methods query the local table newest first, then attach each notification's Patient through
 * InflatePatients, so callers get the patient without a second lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using Plugin.Connectivity.Abstractions;
using SQLite;

namespace LannoTix.Repositories
{
    public class NotificationRepository : IRepository
    {
        private readonly DbAccessor _db;
        private readonly INotificationWebService _notificationWebService;
        private readonly IConnectivity _connectivity;
        /// <summary>
        /// Shared by all instances, so only one notification refresh runs at a time.
        /// </summary>
        private static readonly SemaphoreSlim NotificationsSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Holds the four authors that All shows. All copies the list before removing one, so this
        /// shared list is never modified.
        /// </summary>
        private static readonly IEnumerable<NotificationAuthor> Authors = new List<NotificationAuthor>
        {
            NotificationAuthor.Patient, NotificationAuthor.Physician, NotificationAuthor.Server,
            NotificationAuthor.Other
        };

        public NotificationRepository(DbAccessor db, INotificationWebService notificationWebService,
            IConnectivity connectivity)
        {
            _db = db;
            _notificationWebService = notificationWebService;
            _connectivity = connectivity;
        }

        public async Task<IWebServiceBase> Refresh()
        {
            await NotificationsSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return _notificationWebService;
                }

                var lastUpdatedDate = await _db.GetLastUpdatedDate<NotificationModel>();
                var notifications = await _notificationWebService.LastFrom(lastUpdatedDate);


                if (!_notificationWebService.IsSuccess)
                {
                    return _notificationWebService;
                }

                IEnumerable<object> notificationsToUpdate = notifications.Where(x => !x.IsDeleted).ToList();
                IEnumerable<object> notificationsToDelete = notifications.Where(x => x.IsDeleted).ToList();

                // If the bulk insert throws SQLiteException, the list is written again with
                // insert-or-replace, so notifications already stored are overwritten with the
                // server version.
                try
                {
                    await _db.InsertAllAsync(notificationsToUpdate);
                }
                catch (SQLiteException)
                {
                    await _db.InsertOrReplaceAllAsync(notificationsToUpdate);
                }

                if (notificationsToDelete.Any())
                {
                    await _db.DeleteAllAsync<object>(notificationsToDelete);
                }

                return _notificationWebService;
            }
            finally
            {
                NotificationsSemaphore.Release();
            }

        }

        /// <summary>
        /// Physician-authored notifications are never counted here, whatever
        /// HidePhysicianNotifications says. Only the current physician's unread items from the
        /// other authors count.
        /// </summary>
        public Task<int> ToReadCount()
        {
            var currentUserId = UserSettings.Current.OfficePhysicians.Current;
            return _db.CountAsync<NotificationModel>(x =>
                !x.IsRead && x.PhysicianId == currentUserId && x.NotificationAuthor != NotificationAuthor.Physician);
        }

        public async Task<IEnumerable<NotificationModel>> All(int take, int skip)
        {
            var allAuthors = Authors.ToList();

            // When the setting is on, Physician is dropped from the filter, leaving only patient,
            // server and other notifications.
            if (UserSettings.Current.HidePhysicianNotifications)
            {
                allAuthors.Remove(NotificationAuthor.Physician);
            }

            var currentUserId = UserSettings.Current.OfficePhysicians.Current;
            // Rows are ordered by CreationDate, newest first, and take and skip are passed on to
            // DbAccessor for paging.
            var notifications = await _db.GetAllAsyncDesc<NotificationModel, DateTime>(
                x => allAuthors.Contains(x.NotificationAuthor) && x.PhysicianId == currentUserId, x => x.CreationDate,
                take, skip);

            await InflatePatients(notifications);

            return notifications;
        }

        public async Task<IEnumerable<NotificationModel>> AllForPatient(int id, int take, int skip)
        {
            var notifications =
                await _db.GetAllAsyncDesc<NotificationModel, DateTime>(x => x.PatientId == id, x => x.CreationDate,
                    take, skip);
            await InflatePatients(notifications);
            return notifications;
        }

        public async Task<IEnumerable<NotificationModel>> AllForPatient(int id)
        {
            // Passes 100 where the paged overload passes take, and gives no skip argument.
            var notifications =
                await _db.GetAllAsyncDesc<NotificationModel, DateTime>(x => x.PatientId == id, x => x.CreationDate,
                    100);
            await InflatePatients(notifications);
            return notifications;
        }

        public async Task<List<NotificationModel>> AllForAppointment(int id)
        {
            var notifications = await _db.GetAllAsync<NotificationModel>(x => x.AppointmentId == id);
            // This query has no ordering of its own, so the list is sorted newest first in memory
            // after loading.
            notifications = notifications.OrderByDescending(x => x.CreationDate).ToList();
            await InflatePatients(notifications);
            return notifications;
        }

        /// <summary>
        /// Loads all needed patients in one query rather than one per notification, then matches
        /// them in memory. Notifications whose patient is not found keep their existing Patient
        /// value.
        /// </summary>
        private async Task InflatePatients(IEnumerable<NotificationModel> notifications)
        {
            var patientIds = notifications.Select(x => x.PatientId);
            var patients = await _db.GetAllAsync<Patient>(x => patientIds.Contains(x.Id));
            foreach (var notificationModel in notifications)
            {
                var patient = patients.FirstOrDefault(x => x.Id == notificationModel.PatientId);
                if (patient != null)
                {
                    notificationModel.Patient = patient;
                }
            }
        }
    }
}
