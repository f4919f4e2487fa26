/*
 * Sets up the Xamarin.Forms application: the constructor loads global settings, restores per-user
 * settings for the last username, increments a stored launch counter and shows the login page with
 * any push notification data. Static registration methods fill the MobileUnity container. The web
 * service and repository factories resolve their dependencies only when they are themselves
 * resolved, so the web services and connectivity registered by RegisterServices must be in place
 * by then. OnStart starts App Center, logs an app-open event, sends stored exceptions when online
 * and then clears IsDesign. Static helpers share resume notification and main-thread dispatch.
 */
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using LannoTix.Services;
using LannoTix.Views.Xaml;
using LannoTix.WebServices;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Permissions;
using System;
using Mobile.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix
{
    public partial class App : Application
    {
        #region Size

        public static int ScreenWidth { get; set; }
        public static int MaxWidth { get; set; }

        #endregion

        /// <summary>
        /// Static event, so subscribers need no App instance and receive a null sender; OnResume
        /// raises it.
        /// </summary>
        public static event EventHandler OnActivated;

        public static void RaiseOnActivated()
        {
            // The null-conditional call makes raising safe when nobody has subscribed.
            OnActivated?.Invoke(null, EventArgs.Empty);
        }

        public static int AnimationSpeed = 250;
        /// <summary>
        /// Starts true and is set false only at the very end of OnStart, so it stays true during
        /// construction and while OnStart awaits.
        /// </summary>
        public static bool IsDesign { get; private set; } = true;

        /// <summary>
        /// When true, InvokeOnMainThread runs the action synchronously on the calling thread
        /// instead of dispatching it.
        /// </summary>
        public static bool IsTesting = false;

        /// <summary>
        /// Arrows of the date navigation (DateInfoAdd).
        /// </summary>
        public static class Icons
        {
            public const Mobile.Core.Views.AwesomeV5.AwesomeCharV5 Forward = Mobile.Core.Views.AwesomeV5.AwesomeCharV5.ChevronRight;
            public const Mobile.Core.Views.AwesomeV5.AwesomeCharV5 Backward = Mobile.Core.Views.AwesomeV5.AwesomeCharV5.ChevronLeft;
        }

        /// <summary>
        /// pushData defaults to null and is passed unchanged to the login page.
        /// </summary>
        public App(PushNotificationDataModel pushData = null)
        {
            InitializeComponent();

            // iOS-only resources are added on top of those loaded by InitializeComponent.
            if(Device.RuntimePlatform == Device.iOS)
            {
                Resources.Add(new IosSpecificResources());
            }

            // Initialization must happen before Current is read on the next line.
            GlobalSettings.Initialize(false);
            GlobalSettings settings = GlobalSettings.Current;

            // Per-user settings are set up only when a last username is stored; otherwise
            // UserSettings stays uninitialized, which WebApiHelper allows for by falling back to
            // GlobalSettings.
            if (!string.IsNullOrEmpty(settings.LastUsername))
            {
                UserSettings.Initialize(settings.LastUsername);
            }

            // ISettingsAccessor is not registered by this class, so it must already be in the
            // container before App is constructed.
            ISettingsAccessor settingsAccessor = MobileUnity.Resolve<ISettingsAccessor>();

            // Read, increment, write back: a stored count of 4 becomes 5 on this launch.
            int launchCount = settingsAccessor.ReadInt(AppConfig.LaunchCountKey);
            launchCount = launchCount + 1; 
            settingsAccessor.Add(AppConfig.LaunchCountKey, launchCount);

            MainPage = new LoginView(pushData);
        }

        #region Services

        public static void RegisterServices()
        {
            RegisterWebServices();

            MobileUnity.RegisterType<IDateTimeService, DateTimeService>();
            // CrossConnectivity.Current is typed IConnectivity, so this one instance is what the
            // repository factories and OnStart resolve for that interface.
            MobileUnity.RegisterInstance(CrossConnectivity.Current);
            MobileUnity.RegisterType<ITracker, TrackerHelper>();
        }

        public static void RegisterServicesAfterLocals()
        {
            RegisterRepositories();

            // The UploadService is created now, at registration, not when first resolved.
            MobileUnity.RegisterInstance(new UploadService());
        }

        public static void RegisterWebServices()
        {
            // Set before any web service is created, so every RestServiceBase-derived service uses
            // the same base URL.
            RestServiceBase.BaseUrl = AppConfig.BaseUrl;

            #region Auth

            // Each web service factory below resolves IRestService at the moment the web service
            // itself is resolved, receiving this mapping.
            MobileUnity.RegisterType<IRestService, AuthRestService>();

            #endregion

            #region Api

            MobileUnity.RegisterType<IAppointmentWebService>(() => new AppointmentWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IBridgeWebService>(() => new BridgeWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IAgendaService>(() => new AgendaService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IMotiveWebService>(() => new MotiveWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IAssetWebService>(() => new AssetWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IDocumentWebService>(() => new DocumentWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IParametersWebService>(() => new ParametersWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IOfficeWebService>(() => new OfficeWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<INoteWebService>(() => new NoteWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<INotificationWebService>(() => new NotificationWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IPushTokenWebService>(() => new PushTokenWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IPatientWebService>(() => new PatientWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IVersionWebService>(() => new VersionWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IPatientsSmsService>(() => new PatientsSmsService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<ISmsTraceWebService>(() => new SmsTraceWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<ITutorialsWebService>(() => new TutorialsWebService(MobileUnity.Resolve<IRestService>()));
            
            #endregion

            #region Services

            MobileUnity.RegisterType<VersionService, VersionService>();

            #endregion

            // IAuthService maps to the same AuthRestService class as IRestService.
            MobileUnity.RegisterType<IAuthService, AuthRestService>();
        }

        public static void RegisterRepositories()
        {
            // DbAccessor.Current is read once here and registered as an instance; every repository
            // factory resolves it by its concrete type.
            MobileUnity.RegisterInstance(DbAccessor.Current);

            MobileUnity.RegisterType<AppointmentRepository>(() => new AppointmentRepository(
                MobileUnity.Resolve<DbAccessor>(),
                MobileUnity.Resolve<IAppointmentWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

            // IFileService is not registered in this class and must be registered elsewhere before
            // a DocumentRepository is resolved.
            MobileUnity.RegisterType<DocumentRepository>(() => new DocumentRepository(
                MobileUnity.Resolve<DbAccessor>(),
                MobileUnity.Resolve<IFileService>(),
                MobileUnity.Resolve<IDocumentWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

            MobileUnity.RegisterType<NoteRepository>(() => new NoteRepository(
                MobileUnity.Resolve<DbAccessor>(),
                MobileUnity.Resolve<INoteWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

            MobileUnity.RegisterType<AssetRepository>(() => new AssetRepository(
                MobileUnity.Resolve<DbAccessor>(),
                MobileUnity.Resolve<IAssetWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

            MobileUnity.RegisterType<MotiveRepository>(() => new MotiveRepository(
                MobileUnity.Resolve<DbAccessor>(),
                MobileUnity.Resolve<IMotiveWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

            MobileUnity.RegisterType<NotificationRepository>(() => new NotificationRepository(
                MobileUnity.Resolve<DbAccessor>(),
                MobileUnity.Resolve<INotificationWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

            // This repository takes no DbAccessor, only a web service and connectivity, as do
            // OfficeRepository and TutorialsRepository.
            MobileUnity.RegisterType<ParametersRepository>(() => new ParametersRepository(
                MobileUnity.Resolve<IParametersWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

            MobileUnity.RegisterType<PatientRepository>(() => new PatientRepository(
                MobileUnity.Resolve<DbAccessor>(),
                MobileUnity.Resolve<IConnectivity>()));

            MobileUnity.RegisterType<UploadRepository>(() => new UploadRepository(
                MobileUnity.Resolve<DbAccessor>()));

            MobileUnity.RegisterType<OfficeRepository>(() => new OfficeRepository(
                MobileUnity.Resolve<IOfficeWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

            MobileUnity.RegisterType<SmsLogsRepository>(() => new SmsLogsRepository(
                MobileUnity.Resolve<DbAccessor>()));

            MobileUnity.RegisterType<TutorialsRepository>(() => new TutorialsRepository(
                MobileUnity.Resolve<ITutorialsWebService>(),
                MobileUnity.Resolve<IConnectivity>()));

        }

        #endregion

        /// <summary>
        /// As async void, the caller does not wait for it; IsDesign turns false only after the
        /// exception upload finishes, or immediately when offline.
        /// </summary>
        protected override async void OnStart()
        {
            // The Android key depends on AppConfig.IsSmsApp, so the two Android builds report to
            // separate App Center apps.
            AppCenter.Start($"ios={AppConfig.AppCenterIosKey};uwp=<app-center-uwp-key>;android=" + (AppConfig.IsSmsApp ? AppConfig.AppCenterAndroidSmsKey : AppConfig.AppCenterAndroidKey),
                typeof(Analytics), typeof(Crashes));

            // Requires RegisterServices to have run, since ITracker is registered there.
            MobileUnity.Resolve<ITracker>().Send("App", "Open app");

            // Stored exceptions are sent only when a connection is reported.
            if (MobileUnity.Resolve<IConnectivity>().IsConnected)
            {
                await LogHelper.SendExceptions();
            }

            IsDesign = false;
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Resuming raises the static OnActivated event so views can react.
            RaiseOnActivated();
        }

        public static void InvokeOnMainThread(Action action)
        {
            if (IsTesting)
            {
                action();
            }
            else
            {
                // BeginInvokeOnMainThread queues the action and returns without waiting for it to
                // run.
                Device.BeginInvokeOnMainThread(action);
            }
        }
    }
}
