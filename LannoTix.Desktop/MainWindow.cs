using System;
using FormsPlatform;
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Plugin.Connectivity;

namespace LannoTix.Desktop
{
    /// <summary>
    /// The desktop program's window: registers the desktop's services, then loads the application.
    /// </summary>
    public class MainWindow
    {
        public MainWindow()
        {
            RegisterServices();

            // AppWpf, unlike App, reads no settings: the last user's settings are loaded here for its sign-in.
            GlobalSettings.Initialize();
            if (!string.IsNullOrEmpty(GlobalSettings.Current.LastUsername))
                UserSettings.Initialize(GlobalSettings.Current.LastUsername);
            HeadlessPlatform.LoadApplication(new AppWpf());
        }

        public static void RegisterServices()
        {
            MobileUnity.RegisterInstance<IAppInfo>(new AppConfig
            {
                AppType = AppType.PhysicianDesktop,
                VersionName = DesktopDeviceApi.AppVersion,
                DeviceModel = Environment.MachineName,
                DeviceUserName = Environment.UserName,
                DeviceDomainName = Environment.UserDomainName,
                OsVersion = Environment.OSVersion.VersionString,
                Manufacturer = string.Empty
            });
            MobileUnity.RegisterInstance(CrossConnectivity.Current);
            MobileUnity.RegisterInstance<IFileService>(new DesktopFileService());
            MobileUnity.RegisterType<ISettingsAccessor, DesktopSettingsAccessor>();
            MobileUnity.RegisterType<IDeviceApi, DesktopDeviceApi>();

            // The sync with the practice software (IBridgeService, IEngine, IUploadDataFilesService) is registered
            // here: AppWpf builds UploadDataFilesViewModel, which resolves IUploadDataFilesService.
            Sync.DesktopSync.Register();

            App.RegisterServicesAfterLocals();
        }
    }
}
