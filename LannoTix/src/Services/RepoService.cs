/*
 * Prepares the last signed-in user's data at startup. It loads global settings, requires
 * auto-login to pass, opens that user's database, then loads that user's settings. It returns
 * false at the first failed check.
 */
using Mobile.Core.Helpers;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Local;
using System.Threading.Tasks;

namespace LannoTix.Services
{
    public static class RepoService
    {
        public static async Task<bool> Initialize()
        {
            if (!GlobalSettings.Initialize(false))
            {
                return false;
            }

            var globalSettings = GlobalSettings.Current;
            if (!globalSettings.AutoLogin())
            {
                return false;
            }

            await DbAccessor.Current.InitializeDb(globalSettings.LastUsername);

            return UserSettings.Initialize(globalSettings.LastUsername);
        }
    }
}
