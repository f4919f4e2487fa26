/*
 * Shows a permission checklist and lets the user grant the phone state, SMS and battery
 * optimization permissions. Each request button asks for one permission, refreshes the view
 * model's state through VerifyPermission, and opens the app settings when the request returns
 * false. The parameterless constructor hides the Next button. The push notification constructor
 * shows it, and Next navigates home with that notification data. Other buttons open a help page
 * picked from the device manufacturer, or call battery settings on the device API.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.Views;
using LannoTix.Models.Api.Push;
using LannoTix.Services;
using LannoTix.ViewModels.Sync;
using LannoTix.Views.PagesBase;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IDeviceApi = Mobile.Core.Interfaces.IDeviceApi;

namespace LannoTix.Views.Xaml.SMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsPermissionCheckView : Grid, IWrappedView
    {
        #region CONSTRUCTOR
        
        /// <summary>
        /// Taken from the BindingContext that the XAML sets. The cast in the constructor throws if
        /// that context is any other type.
        /// </summary>
        private readonly SmsPermissionCheckViewModel _checkViewModel;
        /// <summary>
        /// Stays null when the parameterless constructor is used; Next is hidden in that case, so
        /// the null is never passed to ToHomePage.
        /// </summary>
        private readonly PushNotificationDataModel _pushNotificationDataModel;

        public SmsPermissionCheckView()
        {
            InitializeComponent();
            _checkViewModel = (SmsPermissionCheckViewModel)BindingContext;
            NextButton.IsVisible = false;
        }

        /// <summary>
        /// Chains to this() so that InitializeComponent and the view model lookup run before the
        /// Next button is shown.
        /// </summary>
        public SmsPermissionCheckView(PushNotificationDataModel pushNotificationDataModel) : this()
        {
            _pushNotificationDataModel = pushNotificationDataModel;
            NextButton.IsVisible = true;
        }
        #endregion

        #region PROPERTIES

        public string Title => "Vérification des autorisations";

        /// <summary>
        /// Re-checks the permissions every time the view appears, so grants made in the system
        /// settings show up when the user returns.
        /// </summary>
        public async Task OnAppearing()
        {
            await _checkViewModel.VerifyPermission();
        }

        public async Task OnDisappearing()
        {
            await Task.CompletedTask;
        }

        private ContentPageBase _parentPage;
        public ContentPageBase ParentPage
        {
            get => _parentPage;
            set
            {
                // Assigning the same page again returns early and raises no property change.
                if (Equals(_parentPage, value))
                {
                    return;
                }

                _parentPage = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region EVENTS

        private async void PhoneStateVerificationButton_OnClicked(object sender, EventArgs e)
        {
            var result = await MobileUnity.Resolve<IDeviceSmsService>().RequestPhoneStatePermission();
            await VerifyPermissions(result);
        }

        private async void SmsVerificationButton_OnClicked(object sender, EventArgs e)
        {
            var result = await NavigationService.RequestPermission<SmsPermission>(Permission.Sms);
            await VerifyPermissions(result);
        }
        
        private async void BatteryOptmizationVerificationButton_OnClicked(object sender, EventArgs e)
        {
            var result = await MobileUnity.Resolve<IDeviceSmsService>().RequestIgnoreBatteryOptimizationsPermission();
            await VerifyPermissions(result);
        }

        /// <summary>
        /// Try(or not) to open the system dialog to authorize
        /// </summary>
        /// <param name="res">if false open app settings</param>
        private async Task VerifyPermissions(bool res)
        {
            // Runs before the settings check so that the displayed state matches the request
            // result, whether the permission was granted or not.
            await _checkViewModel.VerifyPermission();

            if (res == false)
            {
                await MobileUnity.Resolve<IDeviceApi>().OpenSettings();
            }
        }

        private async void NextButton_OnClicked(object sender, EventArgs e)
        {
            await NavigationService.ToHomePage(_pushNotificationDataModel, true, false); // no more to next page
        }

        private async void ExternalLinkToUnblockButton_OnClicked(object sender, EventArgs e)
        {
            // If the service resolves to null or the manufacturer is empty, the base help address
            // is used unchanged.
            var manufacturer = MobileUnity.Resolve<IAppInfo>()?.Manufacturer;
            var url = "https://dontkillmyapp.com/";

            if (!string.IsNullOrEmpty(manufacturer))
            {
                // Lowercasing makes the match case-insensitive, so an upper-case manufacturer name
                // still matches its lower-case case label. Unlisted manufacturers fall through
                // with the base address.
                switch (manufacturer.ToLower())
                {
                    case "samsung":
                        url = url + "samsung#user-solution-title";
                        break;
                    case "xiaomi":
                        url = url + "xiaomi#user-solution-title";
                        break;
                    case "huawei":
                        url = url + "huawei#user-solution-title";
                        break;
                    case "wiko":
                        url = url + "wiko#user-solution-title";
                        break;
                    case "asus":
                        url = url + "asus#user-solution-title";
                        break;
                }
            }

            // Opens in the external browser rather than inside the app.
            await Browser.OpenAsync(url, BrowserLaunchMode.External);
        }

        /// <summary>
        /// Unlike the request buttons, this handler and the next do not re-run VerifyPermission, so
        /// the displayed state is only refreshed by a later check.
        /// </summary>
        private void AskBattery_OnClicked(object sender, EventArgs e)
        {
            MobileUnity.Resolve<IDeviceApi>().DisableBatteryOptimization();
        }
        
        private void OpenBattery_OnClicked(object sender, EventArgs e)
        {
            MobileUnity.Resolve<IDeviceApi>().SetBatterySetting();
        }
        #endregion

    }
}
