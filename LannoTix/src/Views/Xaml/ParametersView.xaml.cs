/*
 * Settings page that marks the app as configured whenever it appears and sends taps on its entries
 * to sub-pages. Most sub-pages are pushed inside a PageWrapper, and synchronization opens as a
 * modal. The notifications entry picks its target page from the current permission. Every fifth
 * tap on the version label flips a saved developer flag.
 */
using System;
using LannoTix.Interfaces;
using LannoTix.Models.Local;
using LannoTix.ViewModels.Parameters;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParametersView : ContentPage
    {
        private readonly ParametersViewModel _parametersViewModel;
        /// <summary>
        /// Counts version-label taps for this page instance only; it starts at zero and is never
        /// reset.
        /// </summary>
        private int VersionTapCount;

        public ParametersView(bool isNewVersion = false)
        {
            InitializeComponent();
            NewVersionWarning.IsVisible = isNewVersion;
            // Must run after InitializeComponent, which sets BindingContext from the XAML; the
            // cast throws if that context is not a ParametersViewModel.
            _parametersViewModel = (ParametersViewModel)BindingContext;
            // The date comes from the resolved service rather than DateTime.Now, so the Contact
            // entry is marked new only while that clock reads earlier than the cutoff.
            if (MobileUnity.Resolve<IDateTimeService>().Now < new DateTime(2023, 07, 31))
            {
                ContactMenuItem.IsNew = true;
            }
        }

        protected override void OnAppearing()
        {
            // Set and saved on every appearance, including when returning from a sub-page.
            UserSettings.Current.HasConfiguredApplication = true;
            UserSettings.Current.Save();
            base.OnAppearing();
        }

        private async void ResyncButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new SynchronizationView(false));
        }

        private async void ValidateButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void AgendaItem_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PageWrapper<Parameters.AgendaParametersView>());
        }

        private async void SmsItem_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PageWrapper<Parameters.SmsParametersView>());
        }

        private async void PhoneBookItem_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PageWrapper<Parameters.PhoneBookParametersView>());
        }

        private async void NotificationsItem_OnTapped(object sender, EventArgs e)
        {
            if (await MobileUnity.Resolve<IDeviceSmsService>().HasNotificationPermission())
            {
                await Navigation.PushAsync(new PageWrapper<Parameters.NotificationsParametersView>());
            }
            else
            {
                // The wrapper receives a prepared instance built with false instead of creating
                // its own.
                await Navigation.PushAsync(new PageWrapper<Parameters.ActivatePushNotificationsView>(new Parameters.ActivatePushNotificationsView(false)));
            }
        }

        private async void PermissionItem_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PageWrapper<SMS.SmsPermissionCheckView>());
        }

        private void VersionTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            VersionTapCount++;
            // Taps 5 and 10 each toggle the flag, so from false it turns on at the fifth tap and
            // off at the tenth; the label text stays replaced afterwards.
            if (VersionTapCount % 5 == 0)
            {
                UserSettings.Current.IsDevelopper = !UserSettings.Current.IsDevelopper;
                UserSettings.Current.Save();
                VersionLabel.Text = UserSettings.Current.IsDevelopper ? "Mode développeur activé" : "Mode développeur désactivé";
            }
        }
    }
}
