/*
 * A menu page whose tap handlers each push another page onto the navigation stack. The SmsReminder
 * element is shown only on Android.
 */
using System;
using LannoTix.Models.Db;
using LannoTix.Views.Xaml.Reminders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.SMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsView
    {
        public SmsView()
        {
            InitializeComponent();
            // SmsReminder is assigned by InitializeComponent, so this line must come after it.
            SmsReminder.IsVisible = Device.RuntimePlatform == Device.Android;
        }

        async void SmsAutoReminder_OnTapped(object sender, EventArgs e)
        {
            // When AppConfig.IsSmsApp is false, SmsAppInformation is pushed instead of
            // SendRemindersView.
            if (AppConfig.IsSmsApp)
            {
                await Navigation.PushAsync(new SendRemindersView());
                // Returning here stops a second page from also being pushed.
                return;
            }
            await Navigation.PushAsync(new SmsAppInformation(false));
        }

        async void SmsSummary_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SmsSummariesView());
        }

        async void SmsByDay_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SmsByDayView(SmsType.ByDay));
        }

        async void SmsReminderManual_OnTapped(object sender, EventArgs e)
        {
            // Uses the same page as the by-day handler, with SmsType.Reminder in place of
            // SmsType.ByDay.
            await Navigation.PushAsync(new SmsByDayView(SmsType.Reminder));
        }
    }
}
