/*
 * Drives the reminder-sending page by forwarding page and control events to the
 * SendRemindersViewModel taken from the page's binding context. Each appearance initializes the
 * view model, and toggling the switch or changing the picker asks it to update its appointments.
 * The send button puts sending behind two permission checks. Selecting an appointment navigates to
 * it unless it is an office SMS entry.
 */
using System;
using LannoTix.Interfaces;
using LannoTix.Models;
using LannoTix.Services;
using LannoTix.ViewModels.Reminders;
using LannoTix.Views.PagesBase;
using Mobile.Core.Helpers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Reminders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendRemindersView : ContentPageBase
    {
        private readonly SendRemindersViewModel _sendRemindersViewModel;

        #region Constructors

        public SendRemindersView()
        {
            InitializeComponent();

            // The cast relies on BindingContext already holding a SendRemindersViewModel once
            // InitializeComponent returns; any other type throws InvalidCastException here.
            _sendRemindersViewModel = (SendRemindersViewModel)BindingContext;

            ToolbarItems.Add(new ToolbarRefresh(_sendRemindersViewModel));
        }

        #endregion

        #region Methods

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Initialize is awaited on every appearance, not only the first one.
            await _sendRemindersViewModel.Initialize();
        }

        private async void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            if (_sendRemindersViewModel != null)
            {
                await _sendRemindersViewModel.UpdateAppointments();
            }
        }

        private async void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_sendRemindersViewModel != null)
            {
                await _sendRemindersViewModel.UpdateAppointments();
            }
        }

        private async void SendButton_OnClicked(object sender, EventArgs e)
        {
            var smsService = MobileUnity.Resolve<IDeviceSmsService>();

            // Phone-state permission is checked first; the loop below asks again until it is
            // granted, and choosing "Annuler" leaves the handler without sending anything.
            var hasPermission = await smsService.RequestPhoneStatePermission();

            // Permission denied by the user, display an alert and re-run the dialog
            while (!hasPermission)
            {
                var retryPermissionConfirmation = await DisplayAlert(
                    "Rappel SMS impossible",
                    "Vous devez autoriser l'application afin d'envoyer des SMS. Vous pouvez également le faire depuis les paramètres du téléphone",
                    "Réessayer",
                    "Annuler");

                // User wants to retry the permission
                if (retryPermissionConfirmation)
                {
                    hasPermission = await MobileUnity.Resolve<IDeviceSmsService>().RequestPhoneStatePermission();
                }
                else
                    return;
            }

            // The SMS permission is a second, separate gate: Send runs only when both permissions
            // are granted, otherwise an alert explains why nothing was sent.
            var authorized = await NavigationService.RequestPermission<SmsPermission>(Permission.Sms);

            if (authorized)
            {
                await _sendRemindersViewModel.Send();
            }
            else
            {
                await DisplayAlert("SMS non envoyés",
                    "Vous devez autoriser l'application afin d'envoyer des SMS.",
                    "Ok");
            }
        }

        private async void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null selection, a non-Appointment item or an appointment with IsForOfficeSMS set
            // ends the handler without navigating.
            if (e.SelectedItem == null)
            {
                return;
            }

            var appointment = e.SelectedItem as Appointment;

            if (appointment == null)
            {
                return;
            }

            if (appointment.IsForOfficeSMS)
            {
                return;
            }

            // The original sender and event arguments are passed on unchanged to the navigation
            // helper.
            await this.NavigateToAppointment(sender, e);
        }

        #endregion
    }
}
