/*
 * Keeps a local SQLite copy of notes in step with a web service and answers note queries from that
 * copy. Refresh pulls notes changed since the newest stored date, stores the live ones and deletes
 * those the server marks as deleted. The query methods only read the local table, and several of
 * them filter on the physician currently selected in UserSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using LannoTix.Models.Table;
using Plugin.Connectivity.Abstractions;
using SQLite;

namespace LannoTix.Repositories
{
    public class NoteRepository : IRepository
    {
        private readonly DbAccessor _db;
        private readonly INoteWebService _noteWebService;
        private readonly IConnectivity _connectivity;
        /// <summary>
        /// Static, so every instance shares it and only one note refresh runs at a time. It is not
        /// reentrant, so code holding it must not call Refresh again.
        /// </summary>
        private static readonly SemaphoreSlim NotesSemaphore = new SemaphoreSlim(1);

        public NoteRepository(DbAccessor db, INoteWebService noteWebService, IConnectivity connectivity)
        {
            _db = db;
            _noteWebService = noteWebService;
            _connectivity = connectivity;
        }

        /// <summary>
        /// Returns the web service itself so the caller can read its success state. When offline it
        /// returns without calling the service.
        /// </summary>
        public async Task<IWebServiceBase> Refresh()
        {
            await NotesSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return _noteWebService;
                }

                var lastUpdatedDate = await _db.GetLastUpdatedDate<TableNote>();
                var lastItem = await _db.Db.Table<TableNote>().OrderByDescending(x => x.LastModificationDate).Take(1)
                    .FirstOrDefaultAsync();

                var query =
                    await _db.FirstOrDefaultAsync<TableNote>(x => x.Table<TableNote>());

                var lastNotes = await _noteWebService.LastFrom(lastUpdatedDate);


                if (!_noteWebService.IsSuccess)
                {
                    return _noteWebService;
                }

                // Server notes flagged IsDeleted are removed locally rather than stored. Both
                // lists are converted to table rows first.
                var toUpdate = lastNotes.Where(x => !x.IsDeleted).Select(x => new TableNote(x)).ToList();
                var toDelete = lastNotes.Where(x => x.IsDeleted).Select(x => new TableNote(x)).ToList();

                // A bulk insert is tried first. If it throws SQLiteException, the same list is
                // written through InsertOrReplaceAllAsync, so notes already stored locally are
                // replaced by the server copy.
                try
                {
                    await _db.InsertAllAsync(toUpdate);
                }
                catch (SQLiteException)
                {
                    await _db.InsertOrReplaceAllAsync(toUpdate);
                }

                if (toDelete.Any())
                {
                    await _db.DeleteAllAsync<TableNote>(toDelete);
                }

                return _noteWebService;
            }
            finally
            {
                NotesSemaphore.Release();
            }
        }

        public async Task<IList<TableNote>> AllForAgendaPeriod(DateTime startDate, DateTime endDateIncluded,
            string userId)
        {
            // The end is moved one day forward so that notes at any time on the last day pass the
            // <= test. For example, an end of midnight on a given day becomes midnight on the
            // following day.
            endDateIncluded = endDateIncluded.AddDays(1);
            return (await _db.GetAllAsync<TableNote>(x =>
                x.IsVisibleInAgenda && x.Date >= startDate && x.Date <= endDateIncluded && x.PhysicianId == userId))
                .ToArray();
        }

        public async Task<IList<TableNote>> AllForPatient(int patientId)
        {
            return (await _db.GetAllAsync<TableNote>(x => x.PatientId == patientId)).ToArray();
        }

        public async Task<int> CountForPatient(int patientId)
        {
            return await _db.CountAsync<TableNote>(x => x.PatientId == patientId);
        }

        /// <summary>
        /// Personal notes are those with no patient, for the current physician. AllForPatient()
        /// below is the counterpart and returns notes tied to any patient.
        /// </summary>
        public async Task<IList<TableNote>> AllForMe()
        {
            var currentUserId = UserSettings.Current.OfficePhysicians.Current;
            return (await _db.GetAllAsync<TableNote>(x => x.PatientId == null && x.PhysicianId == currentUserId))
                .ToArray();
        }

        public async Task<IList<TableNote>> AllForPatient()
        {
            var currentUserId = UserSettings.Current.OfficePhysicians.Current;
            return (await _db.GetAllAsync<TableNote>(x => x.PatientId != null && x.PhysicianId == currentUserId)).ToArray();
        }

        public async Task<TableNote> One(int noteId)
        {
            return await _db.GetItemAsync<TableNote>(x => x.Id == noteId);
        }

        public async Task<IList<TableNote>> TodayOnHome()
        {
            var currentUserId = UserSettings.Current.OfficePhysicians.Current;

            // The range runs from midnight today up to, but not including, midnight tomorrow.
            // Unlike the agenda query, a note at the next midnight is left out.
            var now = Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.IDateTimeService>().Now.Date;
            var end = now.AddDays(1);
            return (await _db.GetAllAsync<TableNote>(x =>
                x.IsVisibleInHome && x.Date >= now && x.Date < end && x.PhysicianId == currentUserId)).ToArray();
        }
    }
}
