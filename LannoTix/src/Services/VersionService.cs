/*
 * Fetches the latest application versions, stores them with today's date in the global settings,
 * and saves those settings before returning them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Services;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Local;

namespace LannoTix.Services
{
    public class VersionService : RestServiceBase
    {
        public async Task<IEnumerable<ApplicationVersion>> LastVersions()
        {
            var settings = GlobalSettings.Current;
            var urls = await MobileUnity.Resolve<IVersionWebService>().LastVersions();
            // This keeps the local date only. If the fetch throws, the settings are left
            // unchanged.
            settings.LastVersionCheck = DateTime.Now.Date;
            settings.LastVersions = urls;
            GlobalSettings.Save();
            return urls;
        }
    }
}
