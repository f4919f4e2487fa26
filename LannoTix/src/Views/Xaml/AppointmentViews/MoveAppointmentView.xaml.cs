/*
 * Runs the page for moving an appointment. It takes its view model from the BindingContext set in
 * XAML and loads the appointment each time the page appears. It rechecks appointments when inputs
 * change, and closes the page once validation succeeds.
 */
using System;
using LannoTix.ViewModels.Appointments;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.AppointmentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveAppointmentView : ContentPage
    {
        private readonly int _appointmentId;
        private readonly MoveAppointmentViewModel _moveAppointmentViewModel;

        public MoveAppointmentView(int appointmentId)
        {
            _appointmentId = appointmentId;
            InitializeComponent();
            // Must come after InitializeComponent, which sets the BindingContext this cast relies
            // on.
            _moveAppointmentViewModel = (MoveAppointmentViewModel)BindingContext;
        }

        protected override async void OnAppearing()
        {
            // Runs on every appearance, so coming back to this page reloads the appointment.
            await _moveAppointmentViewModel.Initialize(_appointmentId);
            base.OnAppearing();
        }

        private async void CheckMoveAppointments(object sender, EventArgs e)
        {
            if (_moveAppointmentViewModel != null)
            {
                await _moveAppointmentViewModel?.CheckAppointments();
            }
        }

        private async void Duration_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            // Raises typed values below one, such as 0 or -3, to 1, and leaves text that is not a
            // number as it is.
            if (Int32.TryParse(entry.Text, out int number) && number < 1)
            {
                entry.Text = 1.ToString();
            }

            if (_moveAppointmentViewModel != null)
            {
                await _moveAppointmentViewModel.CheckAppointments();
            }
        }

        private async void ValidateButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // Only a true result closes the page; otherwise it stays open.
            if (await _moveAppointmentViewModel.Validate())
            {
                await Navigation.PopAsync();
            }
        }
    }
}
