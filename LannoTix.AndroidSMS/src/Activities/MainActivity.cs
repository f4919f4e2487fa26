/*
 * Android entry activity that prepares the platform and then hands control to the shared Forms
 * app. OnCreate sets the layout resources, hooks three crash sources, creates the notification
 * channels, starts the SMS alarm, registers receivers for SMS sent and delivered broadcasts, and
 * derives screen sizes in dp before calling base.OnCreate. It then fills the MobileUnity container
 * and calls LoadApplication. RegisterServices is static and guarded by a static flag, so it
 * registers services only once per process. Every hooked exception ends in the static
 * SendException, which reports it with the best known username.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text.Format;
using Android.Telephony;
using Android.Views;

using Firebase.Iid;
using Firebase.Messaging;

using FFImageLoading.Forms.Platform;

using Plugin.CurrentActivity;
using Plugin.LocalNotifications.Abstractions;
using Plugin.Permissions;

using LannoTix.AndroidSMS.Dependencies;
using LannoTix.AndroidSMS.Models;
using LannoTix.AndroidSMS.Services;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Local;

using Mobile.Forms.Android;

using Mobile.Core.Interfaces;
using Mobile.Core.Helpers;

using Java.Util;

using Refractored.XamForms.PullToRefresh.Droid;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


namespace LannoTix.AndroidSMS.Activities 
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Exported = true)]
    public class MainActivity : FormsAppCompatActivity 
    {
        /// <summary>
        /// Each entry gives a channel name, id, importance and small icon; CreateChannels passes
        /// every entry to AndroidNotificationService at startup.
        /// </summary>
        public static readonly IReadOnlyList<ChannelInfo> ChannelInfos = new List<ChannelInfo>
        {
            new ChannelInfo("Notifications", "mrk_sms_default", NotificationImportance.Default, Resource.Drawable.sms_default_logo),
            new ChannelInfo("Message", "mrk_sms_msg", NotificationImportance.High, Resource.Drawable.sms_msg_logo),
            new ChannelInfo("Rendez-vous", "mrk_sms_app", NotificationImportance.High, Resource.Drawable.sms_appoint_logo),
            new ChannelInfo("MonRdvKiné", "mrk_sms_high", NotificationImportance.High, Resource.Drawable.sms_high_logo),
        };

        /// <summary>
        /// Being static, this flag outlives the activity, so a recreated activity does not register
        /// services again.
        /// </summary>
        private static bool _isInitialized = false;

        protected override void OnCreate(Bundle bundle) {
            
 			// The flag is set first, before any service registration or App construction that
 			// follows.
 			AppConfig.IsSmsApp = true;
           
            // Both layout resources must be assigned before base.OnCreate, which inflates them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
                        
            // The exception handlers are hooked before any other startup work, so failures during
            // the rest of OnCreate are also reported.
            this.RegisterExceptionHandlers();
            this.CreateChannels();
            
            CachedImageRenderer.Init(false);
            CrossCurrentActivity.Current.Init(this, bundle);

            SmsAlarmReceiver.LaunchSmsAlarm();
            
            // These are the actions that the two receivers below listen for.
            var SENT = "android.provider.Telephony.SMS_SENT";
            var DELIVERED = "android.provider.Telephony.SMS_DELIVER";
            
            RegisterReceiver(new Services.Receivers.SmsSentBroadcastReceiver(), new IntentFilter(SENT));
            RegisterReceiver(new Services.Receivers.SmsDeliveredReceiver(), new IntentFilter(DELIVERED));

            // Taking the min and max of width and height makes the values independent of
            // orientation. For example, 1080x2340 px at density 2.625 gives 411.4 and 891.4 dp,
            // which truncate to 411 and 891.
            App.ScreenWidth = (int)(Math.Min(this.Resources.DisplayMetrics.WidthPixels, this.Resources.DisplayMetrics.HeightPixels) / this.Resources.DisplayMetrics.Density);
            App.MaxWidth = (int)(Math.Max(this.Resources.DisplayMetrics.WidthPixels, this.Resources.DisplayMetrics.HeightPixels) / this.Resources.DisplayMetrics.Density);

            // This runs after the layout resources and plugins are set up and before the services
            // and Forms are initialised.
            base.OnCreate(bundle);
            
            this.RegisterLocalServices();            
            RegisterServices();
            
            PullToRefreshLayoutRenderer.Init();

            Xamarin.Essentials.Platform.Init(this, bundle);
            Forms.Init(this, bundle);
                                    
            LoadApplication(new App());            
        }

        private void CreateChannels() {
            foreach (var current in ChannelInfos) {
                AndroidNotificationService.GetOrCreateChannel(current);
            }
        }

        /// <summary>
        /// Reads the installed version name from package info and passes it, together with the
        /// package name, to AndroidDeviceApi.
        /// </summary>
        private string RegisterLocalServices() {
            var version_name = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;
            AndroidDeviceApi.SetAppId(this.ApplicationContext.PackageName, this.PackageManager, version_name);

            return version_name;
        }

        /// <summary>
        /// This method uses Application.Context instead of the activity, so it can run without one.
        /// IAppInfo is registered before App.RegisterServices, and the platform types are
        /// registered before App.RegisterServicesAfterLocals.
        /// </summary>
        internal static void RegisterServices() {
            if (_isInitialized)
                return;

            // The flag is set before the work starts, so a second call made during registration
            // returns at once.
            _isInitialized = true;

            var context = Android.App.Application.Context;
            var version_name = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            
            var device_name = string.Empty;

            // The Bluetooth name is read only on API level 31 or lower; on later levels
            // device_name stays empty.
            if ((int)Build.VERSION.SdkInt <= 31) {
                // Get Settings.Secure.bluetooth_name, deprecated since API 31
                device_name = Settings.Secure.GetString(context.ContentResolver, "bluetooth_name") ?? string.Empty;
            }
            
            var global_device_name = Settings.Global.GetString(context.ContentResolver, "device_name");

            // For example, "Pixel" and "Tom's Pixel" give "Pixel/Tom's Pixel". On newer APIs the
            // result is "/Tom's Pixel". Equal names are kept once.
            if (device_name != global_device_name)
                device_name = device_name + "/" + global_device_name;

			var manufacturerData = new List<string> { Build.Manufacturer, Build.Brand, Build.Product };
			// Distinct keeps the first occurrence, compares case-sensitively and preserves order.
			// Model "SM-A525F" with manufacturer and brand "samsung" and product "a52q" gives
			// "SM-A525F:samsung-a52q".
			var distinctManufacturerData = manufacturerData.Distinct().ToList();
			var deviceData = Build.Model + ":" + string.Join('-', distinctManufacturerData);
			
            var app_config = new AppConfig() {
                AppType = AppType.PhysicianAndroidSms,                
                VersionName = version_name,
                DeviceModel = deviceData,
                DeviceUserName = device_name,
                OsVersion = Android.OS.Build.VERSION.Release,
                Manufacturer = Build.Manufacturer
            };
            
            MobileUnity.RegisterInstance<IAppInfo>(app_config);
            
            App.RegisterServices();

            MobileUnity.RegisterInstance<IDeviceSmsService>(new DeviceSmsServiceImplementation());
            MobileUnity.RegisterType<IServiceManager, ServiceManagerImplementation>();

            // The delegate is called each time it is used, so the file service always gets
            // whichever activity is current, not the one present at registration.
            MobileUnity.RegisterInstance<IFileService>(new Mobile.Forms.Android.Service.FileService(context, () => {
                return CrossCurrentActivity.Current.Activity;
            }));

            //  Also register some forms-android, like the device-api
            MobileUnity.RegisterType<IDeviceApi, AndroidDeviceApi>();

            //  Also register some forms-android, like the settingsaccessor
            MobileUnity.RegisterType<ISettingsAccessor, SettingsAccessor>();

            MobileUnity.RegisterType<ILocalNotifications, AndroidNotificationService>();

            App.RegisterServicesAfterLocals();
        }

        private void RegisterExceptionHandlers()
        {
            AndroidEnvironment.UnhandledExceptionRaiser += HandleAndroidException;
            AppDomain.CurrentDomain.UnhandledException += this.CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += this.TaskSchedulerOnUnobservedTaskException;
        }

        /// <summary>
        /// The result goes to the permissions plugin and to the SMS service. The "as" cast leaves s
        /// null when a different IDeviceSmsService implementation is registered, and then that step
        /// is skipped.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            var s = MobileUnity.Resolve<IDeviceSmsService>() as DeviceSmsServiceImplementation;
            s?.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            var exception = e.Exception;

            // The returned task is not awaited, so the handler returns at once while the report
            // continues.
            this.SendException(exception);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // If the exception object is not an Exception, nothing is sent.
            var exceptionObject = e.ExceptionObject as Exception;

            if (exceptionObject != null)
            {
                this.SendException(exceptionObject);
            }
        }

        void HandleAndroidException(object sender, RaiseThrowableEventArgs e)
        {
            // Setting Handled stops the Android runtime from treating the throwable as fatal. The
            // error is then tracked and also sent.
            e.Handled = true;

            CrashesHelper.TrackError(e.Exception);

            this.SendException(e.Exception);
        }

        async Task SendException(Exception eException)
        {
            // The version name is read again on each report, not cached.
            var version_name = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;

			await SendException(eException, version_name);
        }

        public static async Task SendException(Exception exception, string currentVersionStr) {
			
            // The default is replaced by whatever the settings lookup returns. If reading the
            // settings throws, the empty catch keeps "Not logged".
            var user = "Not logged";

            try
            {
                user = (UserSettings.Current?.Username ?? GlobalSettings.Current?.LastUsername);
            }
            catch (Exception) { }
			
			// The platform label and the user are passed along with the exception to
			// LogHelper.ReportErrorOrSave.
			await LogHelper.ReportErrorOrSave(exception, "Android SMS ", user);
        }
	}
}
