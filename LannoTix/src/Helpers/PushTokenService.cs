/*
 * Stores the device push token in global settings and registers it with the push token web
 * service. SaveAndSendToken records a changed token's predecessor as OldPushToken, saves, then
 * calls SendPushToken. SendPushToken needs a signed-in user and a token. Offline, it only sets
 * ShouldPushToken for a later retry; online, it registers, records the version, clears the flag,
 * and finally deletes the old token on the server.
 */
using System.Threading.Tasks;
using LannoTix.Interfaces;
using LannoTix.Models;
using LannoTix.Models.Local;
using LannoTix.WebServices;
using Mobile.Core.Helpers;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.Helpers
{
	public static class PushTokenService
	{
		public static async Task SaveAndSendToken(string token)
		{
			if (string.IsNullOrEmpty(token))
				return;
			
			// Receiving the same token again keeps any pending OldPushToken, so its deletion is
			// not lost.
			if (token != GlobalSettings.Current.PushToken)
				GlobalSettings.Current.OldPushToken = GlobalSettings.Current.PushToken;
			
			GlobalSettings.Current.PushToken = token;
			GlobalSettings.Save();

			await SendPushToken();
		}
		
		public static async Task SendPushToken()
		{
			var userSettings = UserSettings.Current;
			if (userSettings == null)
				return;

			var pushToken = GlobalSettings.Current.PushToken;
			if (string.IsNullOrEmpty(pushToken))
				return;

			if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
			{
				userSettings.ShouldPushToken = true;
				userSettings.Save();
				return;
			}

			var appInfo = MobileUnity.Resolve<IAppInfo>();
			// VersionName must be a dotted version string such as 2.3.1; otherwise the Version
			// constructor throws before anything is sent.
			var currentVersion = new Version(appInfo.VersionName);

			// The device label is built as "model:username".
			await MobileUnity.Resolve<IPushTokenWebService>().AddOrUpdate(pushToken,
				(Models.Enums.PushNotificationType) userSettings.PushNotificationType, currentVersion,
				appInfo.DeviceModel + ":" + appInfo.DeviceUserName, appInfo.OsVersion);

			userSettings.LastPushedVersion = currentVersion;
			userSettings.ShouldPushToken = false;
			userSettings.Save();

			// The old token is deleted only after the new one is registered, so the device stays
			// reachable if this step fails.
			if (!string.IsNullOrEmpty(GlobalSettings.Current.OldPushToken))
			{
				await MobileUnity.Resolve<IPushTokenWebService>().Delete(GlobalSettings.Current.OldPushToken);
				GlobalSettings.Current.OldPushToken = null;
				GlobalSettings.Save();
			}
		}
		
		public static async Task DeleteToken()
		{
			await DeleteToken(GlobalSettings.Current.PushToken);
		}
		
		/// <summary>
		/// Offline, this returns silently; unlike SendPushToken, no retry flag is set.
		/// </summary>
		public static async Task DeleteToken(string token)
		{
			if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
				return;

			if (!string.IsNullOrEmpty(token))
				await MobileUnity.Resolve<IPushTokenWebService>().Delete(token);
		}
	}
}
