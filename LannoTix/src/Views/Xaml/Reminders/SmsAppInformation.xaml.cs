/*
 * Shows a page about the SMS app, optionally with a warning panel and a home button. Building the
 * page marks the SMS warning as seen and saves that setting. One button opens an external web page
 * after a tap animation; the home button pops this page off the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Reminders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsAppInformation : ContentPage
    {
        public SmsAppInformation(bool warning)
        {
            // The flag is saved before the UI is built, so it stays recorded even if a later step
            // throws.
            Models.Local.UserSettings.Current.HasSeenSmsWarning = true;
            Models.Local.UserSettings.Current.Save();

            InitializeComponent();

            // Without a warning, the panel and the home button are both hidden.
            if (!warning)
            {
                WarningPanel.IsVisible = false;
                HomeButton.IsVisible = false;
            }

            LogoImage.Source = Extensions.LocalImageSource.FromFile("BelteRix-SMS.png");
        }

        private async void Button_OnClicked(object sender, EventArgs e)
        {
            // The animation finishes before the browser opens.
            await Mobile.Forms.Core.Views.Utils.AnimationHelper.TapButtonAnimation(sender);

            await Xamarin.Essentials.Browser.OpenAsync("https://belterix.example/Applications");
        }

        private async void HomeButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
