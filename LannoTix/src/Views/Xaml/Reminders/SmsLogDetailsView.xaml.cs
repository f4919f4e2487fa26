/*
 * Shows the details of one SMS log, identified by the id given to the constructor. Each time the
 * page appears it subscribes to the view model's property changes and asks the view model to load
 * that id; it unsubscribes when the page disappears. When SmsBulkLog changes, the date and hour
 * spans are formatted in code. Tapping a row opens its appointment.
 */
using System;
using System.Collections.Generic;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Reminders;
using LannoTix.Views.PagesBase;
using LannoTix.Views.Xaml.AppointmentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Reminders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsLogDetailsView : ContentPageBase
    {
        private readonly int _smsTraceId;
        private readonly SmsLogDetailsViewModel _smsLogDetailsViewModel;

        public SmsLogDetailsView(int smsTraceId)
        {
            _smsTraceId = smsTraceId;

            InitializeComponent();

            // Read after InitializeComponent so the BindingContext set by the XAML is available;
            // the cast throws if it is another type.
            _smsLogDetailsViewModel = (SmsLogDetailsViewModel)BindingContext;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing before Initialize lets the SmsBulkLog change raised while loading reach
            // the handler.
            _smsLogDetailsViewModel.PropertyChanged += SmsLogDetailsViewModelOnPropertyChanged;

            await _smsLogDetailsViewModel.Initialize(_smsTraceId);
        }

        protected override void OnDisappearing()
        {
            _smsLogDetailsViewModel.PropertyChanged -= SmsLogDetailsViewModelOnPropertyChanged;

            base.OnDisappearing();
        }

        private void SmsLogDetailsViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(SmsLogDetailsViewModel.SmsBulkLog))
            {
                var dateToDisplay = _smsLogDetailsViewModel.SmsBulkLog?.Date;
                if (dateToDisplay == null)
                    return;
                // A date in the current year reads like "Monday 3 Jun"; other years add a
                // two-digit year. Names follow the current culture.
                DateSpan.Text = dateToDisplay.Value.ToString(dateToDisplay.Value.Year == DateTime.Now.Year ? "dddd d MMM" : "dddd d MMM yy");
                HourSpan.Text = dateToDisplay.Value.ToString("HH:mm");
            }
        }

        private async void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var smsLogItem = e.SelectedItem as SmsLogItem;
                if (smsLogItem == null)
                    return;

                // Office entries and rows without an appointment do not navigate.
                if (smsLogItem.IsOffice || smsLogItem.Appointment == null)
                    return;

                var appointmentId = smsLogItem.Appointment.Id;
                // A missing patient id becomes 0.
                var patientId = smsLogItem.Appointment.PatientId.GetValueOrDefault();
                await Navigation.PushAsync(new AppointmentTabbedView(appointmentId, patientId, false));

                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
