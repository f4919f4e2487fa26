/*
 * Shows an update prompt page and holds the push-notification data it was built with, passing it
 * to the home page on each navigation. When the page appears it awaits its view model's Initialize
 * and goes home if that returns false. The update button reads the app type from the service
 * container and opens a matching download page.
 */
using System;
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Push;
using LannoTix.Services;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.ViewModels;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewVersionView
    {
        private readonly NewVersionViewModel _newVersionViewModel;
        private readonly PushNotificationDataModel _pushData;

        public NewVersionView(PushNotificationDataModel pushData)
        {
            _pushData = pushData;
            InitializeComponent();

            // The view model comes from the BindingContext that the XAML sets in
            // InitializeComponent, so this must follow that call; the cast throws if the XAML
            // binds another type.
            _newVersionViewModel = (NewVersionViewModel) BindingContext;
        }

        protected override async void OnAppearing()
        {
            if (!await _newVersionViewModel.Initialize())
                await NavigationService.ToHomePage(_pushData);

            // When Initialize returns false, the navigation home is awaited before
            // base.OnAppearing runs.
            base.OnAppearing();
        }

        private async void HomeButton_OnClicked(object sender, EventArgs e)
        {
            await NavigationService.ToHomePage(_pushData);
        }

        private async void UpdateButton_OnClicked(object sender, EventArgs e)
        {
            var appInfo = MobileUnity.Resolve<IAppInfo>();
            var api = MobileUnity.Resolve<IDeviceApi>();

            // AppType.None opens nothing; any other value not listed here throws, and because the
            // handler is async void the exception is not returned to a caller.
            switch (appInfo.AppType)
            {
                case AppType.PhysicianIos:
                case AppType.PhysicianAndroid:
                    api.OpenUrl("https://practice-booking.example/Applications/AgendaPraticien#download");
                    break;
                case AppType.PhysicianAndroidSms:
                    api.OpenUrl("https://practice-booking.example/Applications/RappelsSms#download");
                    break;
                case AppType.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
