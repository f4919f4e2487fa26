/*
 * Keeps the local Asset table in step with the asset web service and attaches stored assets to
 * appointments. Refresh returns the stored rows when offline, within two minutes of the last
 * successful fetch, or after a failed call. Otherwise it replaces the whole table, unless the
 * remote list matches the local one by count and by latest modification date. The fill methods
 * load AppointmentAssetRelation rows for each appointment and copy the color, display priority and
 * asset onto them. Every public method takes one static semaphore shared by all instances, and the
 * private helpers expect the caller to already hold it.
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
    public class AssetRepository
    {
        /// <summary>
        /// A static semaphore with a count of one acts as a lock across every instance. It is not
        /// reentrant, so a public method must never call another public method while holding it.
        /// </summary>
        private static readonly SemaphoreSlim AssetSemaphore = new SemaphoreSlim(1);

        private readonly DbAccessor _db;
        private readonly IAssetWebService _assetWebService;
        private readonly IConnectivity _connectivity;

        /// <summary>
        /// Static time of the last successful fetch, shared by all instances. At default(DateTime)
        /// the elapsed time is huge, so the next Refresh goes to the network.
        /// </summary>
        private static DateTime _lastRefresh;

        #region Initialization

        public AssetRepository(DbAccessor db, IAssetWebService assetWebService, IConnectivity connectivity)
        {
            _connectivity = connectivity;
            _assetWebService = assetWebService;
            _db = db;
        }

        /// <summary>
        /// Clearing the stamp lets the next non-forced Refresh get past the two-minute throttle.
        /// </summary>
        public void ResetLastRefresh()
        {
            _lastRefresh = default(DateTime);
        }

        #endregion

        #region Methods

        public async Task<IEnumerable<Asset>> Refresh(bool force)
        {
            await AssetSemaphore.WaitAsync();

            try
            {
                var now = MobileUnity.Resolve<IDateTimeService>().Now;
                // The local rows are read first so that every early exit can return them.
                var localAssets = await Local();

                // Example: last fetch at 10:00 and now 10:01:30 gives 1.5 minutes, which is at
                // most 2, so the stored rows come back unless force is set. When offline, the
                // stored rows come back even with force.
                if (!_connectivity.IsConnected || (!force && (now - _lastRefresh).TotalMinutes <= 2))
                {
                    return localAssets;
                }

                var assets = await _assetWebService.Get();

                // IsSuccess is read from the service after the call. On failure nothing is written
                // and _lastRefresh is left alone, so the next call retries.
                if (!_assetWebService.IsSuccess)
                {
                    return localAssets;
                }

                // The stamp is set before the change check, so an unchanged answer still counts as
                // a refresh for the throttle.
                _lastRefresh = now;

                // An empty remote list is returned as empty, but the table is not cleared, so
                // throttled or offline calls afterwards still return the stored rows.
                if (!assets.Any())
                {
                    return Enumerable.Empty<Asset>();
                }

                if (localAssets.Any())
                {
                    var localMaximumLastModification = localAssets.Max(x => x.LastModificationDate);
                    var remoteMaximumLastModification = assets.Max(x => x.LastModificationDate);
                    // Example: 5 local rows with latest date D and 5 remote rows with latest D
                    // means no write. With 6 remote rows, or a newer date, the table is rewritten.
                    if (localMaximumLastModification == remoteMaximumLastModification && localAssets.Count() == assets.Count())
                    {
                        return localAssets;
                    }
                }

                // Between these two awaits the table is empty. Holding the semaphore keeps this
                // class's fill methods from reading it during that gap.
                await _db.DeleteAllAsync<Asset>();
                await _db.InsertAllAsync(assets);

                return assets;
            }
            finally
            {
                AssetSemaphore.Release();
            }
        }

        #endregion

        #region Fillers

        /// <summary>
        /// Builds an Id-to-asset map from every stored asset; ToDictionary throws if two rows share
        /// an Id. If no relation rows exist or the query fails, appointment.Assets is returned as
        /// it was.
        /// </summary>
        public async Task<List<AppointmentAssetRelation>> FillAppointment(Appointment appointment)
        {
            await AssetSemaphore.WaitAsync();

            try
            {
                var assets = (await _db.GetAllAsync<Asset>()).ToDictionary(x => x.Id, x => x);
                await FillAppointment(appointment, assets);
                return appointment.Assets;
            }
            finally
            {
                AssetSemaphore.Release();
            }
        }

        /// <summary>
        /// Only attaches the raw relation rows; no asset, color or priority is filled in.
        /// </summary>
        public async Task FillAssetIds(IEnumerable<Appointment> appointments)
        {
            await AssetSemaphore.WaitAsync();

            try
            {
                foreach (var appointment in appointments)
                {
                    await FillAssetIds(appointment);
                }
            }
            finally
            {
                AssetSemaphore.Release();
            }
        }

        /// <summary>
        /// When there are no relation rows, Assets is left untouched rather than cleared.
        /// </summary>
        private async Task FillAssetIds(Appointment appointment)
        {
            var appointmentId = appointment.Id;
            try
            {
                var appointmentAssets = await _db.GetAllAsync<AppointmentAssetRelation>(x => x.AppointmentId == appointmentId);
                if (!appointmentAssets.Any())
                {
                    return;
                }
                appointment.Assets = appointmentAssets;
            }
            catch (NotSupportedException ex)
            {
                // The error is logged with the appointment id and swallowed, so one failing
                // appointment does not stop the loop.
                var properties = new Dictionary<string, string> {{"appointmentId", appointmentId.ToString()}};
                CrashesHelper.TrackError(ex, properties);
            }
        }

        public async Task FillAppointments(IEnumerable<Appointment> appointments)
        {
            await AssetSemaphore.WaitAsync();

            try
            {
                // The asset table is read once, and the map is shared by all appointments; each
                // appointment still runs its own relation query.
                var localAssets = await _db.GetAllAsync<Asset>();
                var assets = localAssets.ToDictionary(x => x.Id, x => x);
                foreach (var appointment in appointments)
                {
                    await FillAppointment(appointment, assets);
                }
            }
            finally
            {
                AssetSemaphore.Release();
            }
        }

        /// <summary>
        /// A relation with a known AssetId gets that asset's color, display priority and reference.
        /// An unknown AssetId gets Blue, and its Asset and DisplayPriority stay as loaded.
        /// </summary>
        private async Task FillAppointment(Appointment appointment, Dictionary<int, Asset> assets)
        {
            var appointmentId = appointment.Id;
            try
            {
                var appointmentAssets = await _db.GetAllAsync<AppointmentAssetRelation>(x => x.AppointmentId == appointmentId);
                if (!appointmentAssets.Any())
                {
                    return;
                }
                foreach (var appointmentAsset in appointmentAssets)
                {
                    SlotColor color;
                    if (assets.TryGetValue(appointmentAsset.AssetId, out var localAsset))
                    {
                        color = localAsset.SlotColor;
                        appointmentAsset.DisplayPriority = localAsset.DisplayPriority;
                        appointmentAsset.Asset = localAsset;
                    }
                    else
                    {
                        color = SlotColor.Blue;
                    }
                    appointmentAsset.Color = color;
                }
                appointment.Assets = appointmentAssets;
            }
            catch (NotSupportedException ex)
            {
                var properties = new Dictionary<string, string> { {"appointmentId", appointmentId.ToString()} };
                CrashesHelper.TrackError(ex, properties);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads straight from the database on each call; no cache is kept.
        /// </summary>
        private async Task<IEnumerable<Asset>> Local()
        {
            return await _db.GetAllAsync<Asset>();
        }

        #endregion
    }
}
