/*
 * Registers or updates a push token with PushNotificationType flags, the app version and device
 * details, or deletes a token. Both calls return a bool, and the interface does not extend
 * IWebServiceBase.
 */
using LannoTix.Models;
using LannoTix.Models.Enums;
using System.Threading.Tasks;

namespace LannoTix.WebServices
{
    public interface IPushTokenWebService
    {
        Task<bool> AddOrUpdate(string token, PushNotificationType pushNotificationType, Version version, string deviceModel, string osVersion);
        Task<bool> Delete(string token);
    }
}
