using System;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.Repositories
{
    /// <summary>
    /// The tutorial videos' tree, kept in memory for a day.
    /// </summary>
    public class TutorialsRepository
    {
        private static readonly SemaphoreSlim TutorialsSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Static and held only in memory, so the first call after each app start reaches the
        /// server.
        /// </summary>
        private static Node<DocumentationTitleApi> _tutorials;
        private static DateTime _lastRefresh;
        private readonly ITutorialsWebService _tutorialsWebService;
        private readonly IConnectivity _connectivity;

        public TutorialsRepository(ITutorialsWebService tutorialsWebService, IConnectivity connectivity)
        {
            _tutorialsWebService = tutorialsWebService;
            _connectivity = connectivity;
        }

        /// <summary>
        /// Returns null offline, since the videos cannot be played then, and when the fetch fails.
        /// </summary>
        public async Task<Node<DocumentationTitleApi>> Get(bool forceRefresh)
        {
            await TutorialsSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return null;
                }

                var now = MobileUnity.Resolve<IDateTimeService>().Now;
                if (!forceRefresh && _tutorials != null && Math.Abs((now - _lastRefresh).TotalDays) < 1)
                {
                    return _tutorials;
                }

                var tutorials = await _tutorialsWebService.All();
                if (!_tutorialsWebService.IsSuccess)
                {
                    return null;
                }

                _tutorials = tutorials;
                _lastRefresh = now;
                return tutorials;
            }
            finally
            {
                TutorialsSemaphore.Release();
            }
        }
    }
}
