/*
 * Drives an SMS-by-day page by passing the chosen SmsType to its view model once, on first
 * appearance, and forwarding date, picker, refresh and tap events to it to reload or send. A timer
 * asks the view model to refresh dates every five seconds, but only between OnAppearing and
 * OnDisappearing. Tapping an appointment either toggles it or sends to it at once, depending on
 * AppConfig.IsSmsApp.
 */
using LannoTix.Models.Db;
using LannoTix.ViewModels.Sms;
using LannoTix.ViewModels.Appointments;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using LannoTix.Models;

namespace LannoTix.Views.Xaml.SMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsByDayView
    {
        private readonly SmsType _type;
        private readonly SmsByDayViewModel _smsByDayViewModel;
        private bool _isInitialized;
        private readonly System.Timers.Timer _timer;

        
        public SmsByDayView(SmsType type)
        {
            _type = type;
            InitializeComponent();
            // The view model is the BindingContext set by the XAML, so this cast works only after
            // InitializeComponent has run.
            _smsByDayViewModel = (SmsByDayViewModel) BindingContext;
            _timer = new System.Timers.Timer();
            // Elapsed is raised on a thread-pool thread, not the UI thread.
            _timer.Elapsed += (s, a) => _smsByDayViewModel.RefreshDates();
            _timer.Interval = 5000;
        }

        protected override async void OnAppearing()
        {
            // The flag stops Initialize from running again when the page reappears, and on first
            // appearance the timer starts only after Initialize completes.
            if (!_isInitialized)
            {
                _isInitialized = true;
                await _smsByDayViewModel.Initialize(_type);
            }
            _timer.Start();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            _timer.Stop();
            base.OnDisappearing();
        }

        private async void DatePicker_OnDateSelected(object sender, DateChangedEventArgs e)
        {
            await _smsByDayViewModel.UpdateAppointments();
        }

        private async void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            await _smsByDayViewModel.UpdateAppointments();
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The tapped element's BindingContext is the row's selection wrapper.
            var appointment = (SelectionViewModel<Appointment>)((VisualElement)sender).BindingContext;
            if (AppConfig.IsSmsApp)
            {
                appointment.IsSelected = !appointment.IsSelected;
            }
            else
            {
                appointment.IsSelected = true;
                // Here a tap sends to this one appointment directly, with null as the second
                // argument.
                await _smsByDayViewModel.SendSms(appointment, null);
            }
        }

        private void SelectAll_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            _smsByDayViewModel.CheckAllItems(e.Value);
        }

        private void SelectAllTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Flips the checkbox and then applies the new state to every item.
            SelectAll.IsChecked = !SelectAll.IsChecked;
            _smsByDayViewModel.CheckAllItems(SelectAll.IsChecked);
        }

        private async void SendAllButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await _smsByDayViewModel.SendAll();
        }

        private async void Refresh_OnToggled(object sender, ToggledEventArgs e)
        {
            await _smsByDayViewModel.UpdateAppointments();
        }
    }
}
