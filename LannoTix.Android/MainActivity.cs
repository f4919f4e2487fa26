/*
 * Starts the main phone program's Forms UI. It records the screen size in dp, sets up the
 * current-activity plugin, fills the service container, then starts Essentials and Forms and loads
 * App. RegisterServices is static and uses only the application context, so it can run before any
 * activity exists. It registers IAppInfo before App.RegisterServices, and the Android
 * implementations before App.RegisterServicesAfterLocals. Permission results go to the permissions
 * plugin and then to the SMS service, which completes its pending request tasks.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using LannoTix.AndroidSMS.Dependencies;
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Android;
using Mobile.Forms.Android.Service;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace LannoTix.Droid
{
    /// <summary>
    /// The main phone program: App without IsSmsApp (agenda, patients, documents, notes, phone book ...).
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Exported = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // In dp, as the SMS app computes them: the shorter side and the longer one.
            var metrics = Resources.DisplayMetrics;
            // The cast truncates toward zero: 720x1600 px at density 2 gives 360 and 800.
            App.ScreenWidth = (int)(System.Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density);
            App.MaxWidth = (int)(System.Math.Max(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density);

            base.OnCreate(bundle);
            // The FileService registered below reaches the activity through this plugin each time
            // it needs one.
            CrossCurrentActivity.Current.Init(this, bundle);

            RegisterServices();

            Xamarin.Essentials.Platform.Init(this, bundle);
            Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        /// <summary>Fills the container; also reached from the messaging service when it starts before the activity.</summary>
        internal static void RegisterServices()
        {
            var context = Android.App.Application.Context;
            // The version name is read once and given both to the device API and to AppConfig.
            var versionName = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            AndroidDeviceApi.SetAppId(context.PackageName, context.PackageManager, versionName);
            MobileUnity.RegisterInstance<IAppInfo>(new AppConfig
            {
                AppType = AppType.PhysicianAndroid,
                VersionName = versionName,
                DeviceModel = Build.Model,
                DeviceUserName = Android.Provider.Settings.Global.GetString(context.ContentResolver, "device_name"),
                OsVersion = Build.VERSION.Release,
                Manufacturer = Build.Manufacturer
            });
            // IAppInfo must already be registered here, because the shared services are set up in
            // this call.
            App.RegisterServices();

            MobileUnity.RegisterInstance<IDeviceSmsService>(new DeviceSmsServiceImplementation());
            // The lambda looks the activity up on each use instead of holding this one, so a
            // recreated activity is still found.
            MobileUnity.RegisterInstance<IFileService>(new FileService(context, () => CrossCurrentActivity.Current.Activity));
            MobileUnity.RegisterType<IDeviceApi, AndroidDeviceApi>();
            MobileUnity.RegisterType<ISettingsAccessor, SettingsAccessor>();
            MobileUnity.RegisterInstance<IDownloadService>(new DownloadService());
            MobileUnity.RegisterType<IPhoneBookApi, PhoneBookApi>();
            // This comes after the Android implementations, so anything resolved here finds them.
            App.RegisterServicesAfterLocals();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            (MobileUnity.Resolve<IDeviceSmsService>() as DeviceSmsServiceImplementation)?.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
