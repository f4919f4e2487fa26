/*
 * Fetches the office's physician list and the shared-physician list from a web service and caches
 * both in UserSettings. The cached values also serve as the result when the device is offline or a
 * call fails. Get and Refresh share a one-day freshness check based on a static timestamp, and
 * Refresh also reports whether the set of physician ids changed. All three public methods take the
 * same static semaphore, so they never run at the same time, even across instances, and none may
 * call another while holding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.Repositories
{
    public class OfficeRepository
    {
        private readonly IOfficeWebService _officeWebService;
        private readonly IConnectivity _connectivity;
        private static readonly SemaphoreSlim OfficeSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Static and starting at DateTime's default value, so the first non-forced call in a
        /// process always goes to the network, even when the settings already hold physicians.
        /// </summary>
        private static DateTime _lastRefresh;

public OfficeRepository(IOfficeWebService officeWebService, IConnectivity connectivity)
        {
            _officeWebService = officeWebService;
            _connectivity = connectivity;
        }

        public async Task<OfficePhysicians> Get(bool force)
        {
            await OfficeSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return UserSettings.Current.OfficePhysicians;
                }

                if (!force)
                {
                    if (UserSettings.Current.OfficePhysicians != null)
                    {
                        // Math.Abs makes the check two-sided. A last refresh at 9:00 and a call at
                        // 20:00 gives about 0.46 days, which is under 1, so the cached list is
                        // returned.
                        if (Math.Abs((DateTime.Now - _lastRefresh).TotalDays) < 1)
                        {
                            return UserSettings.Current.OfficePhysicians;
                        }
                    }
                }

                var officePhysicians = await _officeWebService.Physicians();

                if (_officeWebService.IsSuccess)
                {
                    // Only a successful call advances the timestamp and overwrites the saved list.
                    // On failure, the previously saved list is returned.
                    _lastRefresh = DateTime.Now;
                    UserSettings.Current.OfficePhysicians = officePhysicians;
                    UserSettings.Current.Save();

                    return officePhysicians;
                }

                return UserSettings.Current.OfficePhysicians;
            }
            finally
            {
                OfficeSemaphore.Release();
            }
        }

        /// <summary>
        /// Has no freshness check, so every online call goes to the service.
        /// </summary>
        public async Task<List<PhysicianSMSColorDTO>> GetAllShared()
        {
            await OfficeSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return UserSettings.Current.AllSharedPhysicians;
                }

                var allSharedPhysicians = await _officeWebService.AllPhysiciansShared();

                if (_officeWebService.IsSuccess)
                {
                    UserSettings.Current.AllSharedPhysicians = allSharedPhysicians;
                    UserSettings.Current.Save();

                    return allSharedPhysicians;
                }

                return UserSettings.Current.AllSharedPhysicians;
            }
            finally
            {
                OfficeSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns true only when a successful fetch yields a different set of physician ids.
        /// Offline, still-fresh and failed calls return false, though a successful fetch still
        /// saves the new list.
        /// </summary>
        public async Task<bool> Refresh(bool force)
        {
            await OfficeSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected) return false;

                if (!force)
                {
                    if (UserSettings.Current.OfficePhysicians != null)
                    {
                        if (Math.Abs((DateTime.Now - _lastRefresh).TotalDays) < 1)
                        {
                            return false;
                        }
                    }
                }


                var officePhysicians = await _officeWebService.Physicians();

                if (_officeWebService.IsSuccess)
                {
                    _lastRefresh = DateTime.Now;
                    var oldPhysicians = UserSettings.Current.OfficePhysicians;
                    UserSettings.Current.OfficePhysicians = officePhysicians;
                    UserSettings.Current.Save();

                    if (oldPhysicians == null)
                    {
                        return true;
                    }

                    if (oldPhysicians.Physicians.Count != officePhysicians.Physicians.Count)
                    {
                        return true;
                    }

                    // Ids are compared in both directions. For example, old {1, 2} and new {1, 3}
                    // have equal counts, but 2 is missing from the new list, so the result is
                    // true.
                    var oldIds = oldPhysicians.Physicians.Select(x => x.Id).ToArray();
                    var newIds = officePhysicians.Physicians.Select(x => x.Id).ToArray();

                    if (oldIds.Any(x => !newIds.Contains(x)) || newIds.Any(x => !oldIds.Contains(x)))
                    {
                        return true;
                    }

                    return false;
                }

                return false;
            }
            finally
            {
                OfficeSemaphore.Release();
            }
        }
    }
}
