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
            App.ScreenWidth = (int)(System.Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density);
            App.MaxWidth = (int)(System.Math.Max(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density);

            base.OnCreate(bundle);
            CrossCurrentActivity.Current.Init(this, bundle);

            var versionName = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
            AndroidDeviceApi.SetAppId(PackageName, PackageManager, versionName);
            MobileUnity.RegisterInstance<IAppInfo>(new AppConfig
            {
                AppType = AppType.PhysicianAndroid,
                VersionName = versionName,
                DeviceModel = Build.Model,
                DeviceUserName = Android.Provider.Settings.Global.GetString(ContentResolver, "device_name"),
                OsVersion = Build.VERSION.Release,
                Manufacturer = Build.Manufacturer
            });
            App.RegisterServices();

            MobileUnity.RegisterInstance<IDeviceSmsService>(new DeviceSmsServiceImplementation());
            MobileUnity.RegisterInstance<IFileService>(new FileService(this, () => CrossCurrentActivity.Current.Activity));
            MobileUnity.RegisterType<IDeviceApi, AndroidDeviceApi>();
            MobileUnity.RegisterType<ISettingsAccessor, SettingsAccessor>();
            MobileUnity.RegisterInstance<IDownloadService>(new DownloadService());
            MobileUnity.RegisterType<IPhoneBookApi, PhoneBookApi>();
            App.RegisterServicesAfterLocals();

            Xamarin.Essentials.Platform.Init(this, bundle);
            Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            (MobileUnity.Resolve<IDeviceSmsService>() as DeviceSmsServiceImplementation)?.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
