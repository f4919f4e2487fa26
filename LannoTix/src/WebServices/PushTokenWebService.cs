/*
 * Registers this device's push token on the server, or removes it. AddOrUpdate gathers the token,
 * app type, device idiom, app version, device details and the user's SMS reminder settings into
 * one PushTokenModel and posts it. Delete sends only the token, in the query string.
 */
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using Xamarin.Forms;

namespace LannoTix.WebServices
{
    public class PushTokenWebService : WebServiceBase, IPushTokenWebService
    {
        private const string PushTokenEndPoint = "/api/PushToken";

        public PushTokenWebService(IRestService restService) : base(restService)
        { }

        /// <summary>
        /// The device's SMS reminder settings go along, so the server knows when to wake it.
        /// </summary>
        public Task<bool> AddOrUpdate(string token, PushNotificationType pushNotificationType, Version version, string deviceModel, string osVersion)
        {
            // MobileUnity resolves an unregistered interface to null, so IAppInfo must be
            // registered before this runs, or reading AppType throws.
            var appType = MobileUnity.Resolve<IAppInfo>().AppType;
            // UserSettings.Current is read without a null check, so it must be set before the
            // call.
            var settings = UserSettings.Current;
            // PhysicianIos maps to IOs and PhysicianAndroidSms to AndroidSms, and any other app
            // type falls to Android. The version becomes four dot-separated parts, such as
            // 2.1.0.7.
            var model = new PushTokenModel
            {
                Token = token,
                ApplicationType = appType == AppType.PhysicianIos ? ApplicationType.IOs : appType == AppType.PhysicianAndroidSms ? ApplicationType.AndroidSms : ApplicationType.Android,
                DeviceType = Device.Idiom == TargetIdiom.Tablet ? DeviceType.Tablet : DeviceType.Phone,
                PushNotificationType = pushNotificationType,
                AppVersion = $"{version.MajorVersion}.{version.MinorVersion}.{version.BuildNumber}.{version.Revision}",
                DeviceModel = deviceModel,
                OsVersion = osVersion,
                SendSmsReminder = settings.IsAutoSmsReminderActivated,
                SendOfficeReminder = settings.SendOfficeReminder,
                Trigger = settings.MobileSmsTrigger
            };
            return Call(Client.PostJson<bool>(PushTokenEndPoint, model, true));
        }

        public Task<bool> Delete(string token)
        {
            // EscapeDataString keeps characters such as +, : or / in the token from breaking the
            // query.
            return Call(Client.Delete<bool>($"{PushTokenEndPoint}?token={System.Uri.EscapeDataString(token)}", true));
        }
    }
}
