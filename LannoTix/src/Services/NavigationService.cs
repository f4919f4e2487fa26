/*
 * Sets the app's root page and keeps the navigation page that wraps it, so the alert helpers and
 * later pushes have a page to use. ToHomePage chooses the start screen. WPF gets its home view
 * right away. SMS apps without the needed permissions get a permission check page. Otherwise the
 * home view is wrapped, and either setup or the SMS notice is pushed on top. RequestPermission
 * checks the permission, may explain it with ShowAlert, and then asks the system.
 */
using Mobile.Core.Helpers;
using LannoTix.Interfaces;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Local;
using LannoTix.Views.PagesBase;
using LannoTix.Views.WPF;
using LannoTix.Views.Xaml;
using LannoTix.Views.Xaml.HomeView;
using LannoTix.Views.Xaml.Reminders;
using LannoTix.Views.Xaml.SMS;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LannoTix.Services
{
    internal static class NavigationService
    {
        /// <summary>
        /// Null when the main page was set directly without a navigation page; alerts are then not
        /// shown.
        /// </summary>
        private static NavigationPage _currentMainPage;

        public static void SetMainNavigationPage(Page page)
        {
            // Keeping this reference lets ShowAlert and ToHomePage's pushes reach the page that is
            // now on screen.
            _currentMainPage = new NavigationPageBase(page);

            Application.Current.MainPage = _currentMainPage;
        }

        public static void SetMainPage(Page page)
        {
            // Clearing the field stops the alert helpers from using a navigation page that is no
            // longer shown.
            _currentMainPage = null;

            Application.Current.MainPage = page;
        }

        public static async Task ToHomePage(PushNotificationDataModel pushData, bool ignorePermission = false, bool isNewVersion = false)
        {
            // WPF stops here, so it skips the permission check, the setup page and the SMS notice.
            if (Device.RuntimePlatform == Device.WPF)
            {
                _currentMainPage = new NavigationPageBase(new WpfHomeView());
                Application.Current.MainPage = _currentMainPage;
                return;
            }

            // SMS apps without both SMS and phone-state permission get the permission check page
            // and stop here.
            if (AppConfig.IsSmsApp && !ignorePermission)
            {
                // The phone-state result is read first and combined with the SMS status below.
                // Either one missing leads to the check page.
                var hasPhoneStatePermission = MobileUnity.Resolve<IDeviceSmsService>().HasReadPhoneStatePermission();

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<SmsPermission>() != PermissionStatus.Granted || !hasPhoneStatePermission)
                {
                    Application.Current.MainPage = new PageWrapper<SmsPermissionCheckView>(new SmsPermissionCheckView(pushData));

                    return;
                }
            }

            var homePage = Device.RuntimePlatform == Device.WPF ? new WpfHomeView() : (Page)new HomeView(pushData);

            _currentMainPage = new NavigationPageBase(homePage);
            Application.Current.MainPage = _currentMainPage;

            // Setup comes before the SMS warning: an unconfigured app opens its parameters page
            // instead.
            if (!UserSettings.Current.HasConfiguredApplication)
            {
                // Phones get ParametersView, which receives isNewVersion. Tablets and every other
                // idiom get the WPF parameters view.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    await _currentMainPage.Navigation.PushAsync(new ParametersView(isNewVersion));
                }
                else
                {
                    await _currentMainPage.Navigation.PushAsync(new WpfParametersView());
                }
            }
            else if (!UserSettings.Current.HasSeenSmsWarning && Device.RuntimePlatform == Device.Android && AppConfig.IsNotSmsApp)
            {
                await _currentMainPage.Navigation.PushAsync(new SmsAppInformation(true));
            }
        }

        /// <summary>
        /// Returns false when there is no navigation page, as if the user had cancelled.
        /// </summary>
        public static async Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            if (_currentMainPage == null)
            {
                return false;
            }
            return await _currentMainPage.DisplayAlert(title, message, accept, cancel);
        }

        /// <summary>
        /// With no navigation page this finishes at once and shows nothing.
        /// </summary>
        public static async Task ShowAlert(string title, string message, string accept)
        {
            if (_currentMainPage != null)
            {
                await _currentMainPage.DisplayAlert(title, message, accept);
            }
        }

        public static async Task<bool> RequestPermission<T>(Permission permission) where T : BasePermission, new()
        {
            var permissions = CrossPermissions.Current;
            var status = await permissions.CheckPermissionStatusAsync<T>();
            // If the permission is already granted, the user sees neither the explanation nor a
            // system prompt.
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            // The explanation is shown only when the platform asks for it, before the system
            // request.
            if (await permissions.ShouldShowRequestPermissionRationaleAsync(permission))
            {
                // This goes through ShowAlert, so with no navigation page the explanation is
                // skipped and the request below still runs.
                await ShowAlert("Autorisation", "L'application a besoin de votre autorisation pour envoyer des SMS", "OK");
            }

            // Only Granted counts as success. Denied, or any other status, returns false.
            status = await permissions.RequestPermissionAsync<T>();
            return status == PermissionStatus.Granted;
        }
    }
}
