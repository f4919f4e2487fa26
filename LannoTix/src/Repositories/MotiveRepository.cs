/*
 * Keeps the local Motive and MotiveAssetRelation tables in step with the motive web service and
 * attaches motives to appointments. Local serves motives from a static in-memory cache, building
 * it once from both tables with each motive's asset relations attached. Refresh returns local data
 * when offline, throttled or after a failed call. When local motives exist, it sends their latest
 * modification date and count to the service. A changed answer rewrites both tables and drops the
 * cache. The fill methods read the Motive table directly, not the cache. Every public method takes
 * one static semaphore shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.Repositories
{
    public class MotiveRepository
    {
        private static readonly SemaphoreSlim MotiveSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Shared by all instances. It is filled by Local and cleared by ResetLastRefresh and after
        /// a table rewrite.
        /// </summary>
        private static IReadOnlyList<Motive> _cachedMotives = null;

        private readonly DbAccessor _db;
        private readonly IMotiveWebService _motiveWebService;
        private readonly IConnectivity _connectivity;

        private static DateTime _lastRefresh;

        #region Initialization

        public MotiveRepository(DbAccessor db, IMotiveWebService motiveWebService, IConnectivity connectivity)
        {
            _connectivity = connectivity;
            _motiveWebService = motiveWebService;
            _db = db;
        }

        /// <summary>
        /// Dropping both the cache and the stamp makes the next Refresh reload from the database
        /// and call the service.
        /// </summary>
        public void ResetLastRefresh()
        {
            _cachedMotives = null;
            _lastRefresh = default(DateTime);
        }

        #endregion

        #region Methods

        public async Task<IEnumerable<Motive>> Refresh(bool force)
        {
            await MotiveSemaphore.WaitAsync();

            try
            {
                var now = MobileUnity.Resolve<IDateTimeService>().Now;
                var localMotives = await Local();

                if (!_connectivity.IsConnected || (!force && (now - _lastRefresh).TotalMinutes <= 2))
                {
                    return localMotives;
                }

                IEnumerable<Motive> motives;
                // Example: 12 stored motives with latest date D send (D, 12) to the service. With
                // no stored motives, the full list is requested.
                if (localMotives?.Any() == true)
                {
                    var localMaximumLastModification = localMotives.Max(x => x.LastModificationDate);
                    var motivesCount = localMotives.Count;
                    motives = await _motiveWebService.Get(localMaximumLastModification, motivesCount); // On vérifie s'il y a des modifs
                }
                else
                {
                    motives = await _motiveWebService.Get();
                }

                if (!_motiveWebService.IsSuccess)
                {
                    return localMotives;
                }

                _lastRefresh = now;

                // An empty answer returns the local list and leaves the tables and cache as they are.
                if (!motives.Any())
                {
                    return localMotives;
                }

                // Same change check as assets: the same count and the same latest date mean no
                // write.
                if (localMotives.Any())
                {
                    var localMaximumLastModification = localMotives.Max(x => x.LastModificationDate);
                    var remoteMaximumLastModification = motives.Max(x => x.LastModificationDate);
                    if (localMaximumLastModification == remoteMaximumLastModification && localMotives.Count == motives.Count())
                    {
                        return localMotives; // Si les dates sont les mêmes, les motifs aussi!
                    }
                }

                // Both tables are cleared and refilled together. Each motive's relations come from
                // its AssetsInRelation, which SelectMany needs to be non-null on every returned
                // motive.
                await _db.DeleteAllAsync<Motive>();
                await _db.DeleteAllAsync<MotiveAssetRelation>();

                await _db.InsertAllAsync(motives);

                await _db.InsertAllAsync(motives.SelectMany(x => x.AssetsInRelation));

                _cachedMotives = null; // Reset the cache as well

                return motives;
            }
            finally
            {
                MotiveSemaphore.Release();
            }
        }

        #endregion

        #region Fillers

        /// <summary>
        /// Builds an Id-to-motive map from the table; ToDictionary throws on duplicate Ids. If no
        /// relation rows exist or the query fails, appointment.Motives is returned unchanged.
        /// </summary>
        public async Task<List<MotiveAppointmentRelation>> FillAppointment(Appointment appointment)
        {
            await MotiveSemaphore.WaitAsync();

            try
            {
                var motives = (await _db.GetAllAsync<Motive>()).ToDictionary(x => x.Id, x => x);
                await FillAppointment(appointment, motives);
                return appointment.Motives;
            }
            finally
            {
                MotiveSemaphore.Release();
            }
        }

        public async Task FillAppointments(IEnumerable<Appointment> appointments)
        {
            await MotiveSemaphore.WaitAsync();

            try
            {
                var localMotives = await _db.GetAllAsync<Motive>();
                // The motive table is read once for all appointments; each appointment still runs
                // its own relation query.
                var motives = localMotives.ToDictionary(x => x.Id, x => x);
                foreach (var appointment in appointments)
                {
                    await FillAppointment(appointment, motives);
                }
            }
            finally
            {
                MotiveSemaphore.Release();
            }
        }

        /// <summary>
        /// A relation with a known MotiveId gets that motive's color and reference. An unknown
        /// MotiveId gets Blue. When there are no rows, Motives is left as it was.
        /// </summary>
        private async Task FillAppointment(Appointment appointment, Dictionary<int, Motive> motives)
        {
            var appointmentId = appointment.Id;
            try
            {
                var appointmentMotives = await _db.GetAllAsync<MotiveAppointmentRelation>(x => x.AppointmentId == appointmentId);
                if (!appointmentMotives.Any())
                {
                    return;
                }
                foreach (var motive in appointmentMotives)
                {
                    SlotColor color;
                    if (motives.TryGetValue(motive.MotiveId, out var localMotive))
                    {
                        color = localMotive.SlotColor;
                        motive.Motive = localMotive;
                    }
                    else
                    {
                        color = SlotColor.Blue;
                    }
                    motive.Color = color;
                }
                appointment.Motives = appointmentMotives;
            }
            catch (NullReferenceException ex)
            {
                // Both exception types are logged with the appointment id and swallowed, so one
                // failure does not stop FillAppointments.
                var properties = new Dictionary<string, string> { {"appointmentId", appointmentId.ToString()} };
                CrashesHelper.TrackError(ex, properties);
            }
            catch (NotSupportedException ex)
            {
                var properties = new Dictionary<string, string> {{"appointmentId", appointmentId.ToString()}};
                CrashesHelper.TrackError(ex, properties);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A cache hit returns the same list object on every call, so callers share it and its
        /// motives.
        /// </summary>
        private async Task<IReadOnlyList<Motive>> Local()
        {
            if (_cachedMotives != null)
            {
                return _cachedMotives;
            }

            var motives = await _db.GetAllAsync<Motive>();
            var motiveAssets = await _db.GetAllAsync<MotiveAssetRelation>();

            foreach (var motive in motives)
            {
                // Where is deferred, so each AssetsInRelation is re-filtered over the full
                // relation list every time it is enumerated.
                var mt = motiveAssets.Where(x => x.MotiveId == motive.Id);
                motive.AssetsInRelation = mt;
            }

            _cachedMotives = motives;

            return motives;
        } 

        #endregion
    }
}
