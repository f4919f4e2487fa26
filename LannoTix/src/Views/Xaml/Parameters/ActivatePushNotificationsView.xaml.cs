/*
 * Shows a screen asking the user to turn on push notifications, and is hosted in a wrapper page
 * through IWrappedView. While the screen is shown it listens for app activation, so coming back
 * from the device settings checks permission again. Once permission exists, it pushes the
 * notifications parameters view and removes the hosting page from the stack. The _fromPopup flag
 * picks modal or normal back navigation and is passed on to the next view.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Interfaces;
using LannoTix.Interfaces.Views;
using LannoTix.Models.Local;
using LannoTix.Views.PagesBase;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Parameters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivatePushNotificationsView : Grid, IWrappedView
    {
        private readonly bool _fromPopup;
        public ActivatePushNotificationsView() : this(false)
        {

        }

        public ActivatePushNotificationsView(bool fromPopup)
        {
            _fromPopup = fromPopup;

            InitializeComponent();
        }

        public string Title => "Notifications";

        public Task OnDisappearing()
        {
            // Balances the subscription made in OnAppearing, so activation no longer triggers
            // navigation after the view has left.
            App.OnActivated -= AppOnOnActivated;

            return Task.FromResult(0);
        }

        /// <summary>
        /// Set just before this view pushes the next page, so an activation callback arriving
        /// meanwhile does not push it a second time.
        /// </summary>
        private bool isNavigating = false;
        private ContentPageBase _parentPage;
        public ContentPageBase ParentPage
        {
            get => _parentPage;
             set
            {
                if (Equals(_parentPage, value)) return;
                
                _parentPage = value;
                OnPropertyChanged();
                
                // Each newly assigned, non-equal page gets the modal-pop toolbar item.
                _parentPage.AddPopModalToolbarItem();
            }
        }
        
        public Task OnAppearing()
        {
            App.OnActivated += AppOnOnActivated;

            var userSettings = UserSettings.Current;
            // Records that this screen has been shown.
            userSettings.HasPopNotificationsParameters = true;
            userSettings.Save();

            return Task.FromResult(0);
        }
        
        private async void AppOnOnActivated(object sender, EventArgs e)
        {
            await PushNotificationPageIfAuthorized();
        }

        private async void Back_OnClicked(object sender, EventArgs e)
        {
            if (_fromPopup)
            {
                await Navigation.PopModalAsync();
                return;
            }

            await Navigation.PopAsync();
        }

        private async void ActivateButton_OnClicked(object sender, EventArgs e)
        {
            // If permission is already granted, the next page has been pushed and nothing else
            // runs.
            var hasPushNotification = await PushNotificationPageIfAuthorized();
            if (hasPushNotification)
                return;

            var deviceApi = MobileUnity.Resolve<IDeviceApi>();

            // When the settings show notifications were already requested, the user is sent to the
            // device settings instead of being prompted again.
            if (UserSettings.Current.HasRequestNotificationsOnIos)
            {
                await deviceApi.OpenNotificationSettings();
                return;
            }

            var deviceSmsService = MobileUnity.Resolve<IDeviceSmsService>();
            var hasAskForPermission = await deviceSmsService.RequestNotifications();

            if (hasAskForPermission)
            {
                isNavigating = true;
                await Navigation.PushAsync(new PageWrapper<NotificationsParametersView>(new NotificationsParametersView(_fromPopup)));
                // Removing the hosting page after the push leaves the new page in its place, so
                // going back skips this screen.
                Navigation.RemovePage(ParentPage);
            }
            else
            {
                await deviceApi.OpenNotificationSettings();
            }
        }

        private async Task<bool> PushNotificationPageIfAuthorized()
        {
            // A navigation started by the activate button is already under way, so nothing is
            // checked or pushed.
            if (isNavigating)
                return false;

            var deviceSmsService = MobileUnity.Resolve<IDeviceSmsService>();
            var hasPushNotifications = await deviceSmsService.HasNotificationPermission();

            if (hasPushNotifications)
            {
                await Navigation.PushAsync(new PageWrapper<NotificationsParametersView>(new NotificationsParametersView(_fromPopup)));
                Navigation.RemovePage(ParentPage);
                
                return true;
            }

            return false;
        }
    }
}
