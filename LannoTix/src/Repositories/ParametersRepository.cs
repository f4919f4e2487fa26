/*
 * Refreshes the physician parameters kept in UserSettings from a web service, asking only for
 * versions newer than the stored one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using Plugin.Connectivity.Abstractions;
using SQLite;

namespace LannoTix.Repositories
{
    public class ParametersRepository : IRepository
    {
        /// <summary>
        /// Static, so all instances share it and parameter refreshes never overlap.
        /// </summary>
        private static readonly SemaphoreSlim RefreshSemaphore = new SemaphoreSlim(1);
        private readonly IParametersWebService _parametersWebService;
        private readonly IConnectivity _connectivity;

        public ParametersRepository(IParametersWebService parametersWebService, IConnectivity connectivity)
        {
            _parametersWebService = parametersWebService;
            _connectivity = connectivity;
        }

        /// <summary>
        /// Returns the service so callers can check its success state. When offline it returns
        /// without making a call.
        /// </summary>
        public async Task<IWebServiceBase> Refresh()
        {
            await RefreshSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return _parametersWebService;
                }

                // With no stored parameters, the date falls back to DateTime's default, the
                // earliest possible value, so the service is asked for anything newer than that.
                var lastUpdatedDate = UserSettings.Current.PhysicianParameters?.LastModificationDate ?? new DateTime();
                var physicianParameters = await _parametersWebService.GetIfNewer(lastUpdatedDate);

                // On failure the stored parameters are left untouched, and the caller reads the
                // error from the returned service.
                if (!_parametersWebService.IsSuccess)
                {
                    return _parametersWebService;
                }

                // The result is stored only if not null, since GetIfNewer returns nothing
                // when nothing is newer.
                if (physicianParameters != null)
                {
                    UserSettings.Current.PhysicianParameters = physicianParameters;
                    UserSettings.Current.Save();
                }

                return _parametersWebService;
            }
            finally
            {
                RefreshSemaphore.Release();
            }
        }
    }
}
