/*
 * Edits one appointment or slot through an AppointmentEditViewModel that the XAML supplies as
 * BindingContext. The id, action and private flag given to the constructor are held until
 * OnAppearing passes them to the view model's Initialize. Patient choice goes through a modal
 * PatientsListView whose callback closes the modal and hands the patient on. The validate button
 * closes this page only when validation succeeds, and each recurrence edit is clamped and
 * rechecked.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Appointments;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.Xaml.PatientsView;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Views.UserControls;

namespace LannoTix.Views.Xaml.AppointmentViews
{
    /// <summary>
    /// View to Update an appointment
    /// </summary>
    public partial class AppointmentEdit : ContentPage
    {
        /// <summary>
        /// Appointment identifier
        /// </summary>
        private readonly int _appointmentId;

        /// <summary>
        /// Associayted view model
        /// </summary>
        private readonly AppointmentEditViewModel _appointmentEditViewModel;

        /// <summary>
        /// View action
        /// </summary>
        private readonly AppointmentAction _appointmentAction;

        /// <summary>
        /// Set to true by the details view only for its private-booking action; it is passed to
        /// Initialize together with the action.
        /// </summary>
        private readonly bool _isPrivate;

        /// <summary>
        /// View constructor
        /// </summary>
        /// <param name="appointmentId">Slot or appointment</param>
        /// <param name="appointmentAction"></param>
        /// <param name="isPrivate">Private appointment/empty slot</param>
        public AppointmentEdit(int appointmentId, AppointmentAction appointmentAction, bool isPrivate)
        {
            _isPrivate = isPrivate;
            _appointmentAction = appointmentAction;
            _appointmentId = appointmentId;

            InitializeComponent();

            //Fixed button width on iOS
            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                ChooseButton.WidthRequest = 90;
                RemoveButton.WidthRequest = 90;
            }

            // The view model comes from the BindingContext set during InitializeComponent, so this
            // line must follow it. A context of another type throws InvalidCastException.
            _appointmentEditViewModel = (AppointmentEditViewModel)BindingContext;
        }

        /// <summary>
        /// Page appearing callback
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not just the first, so the view model is initialized again
            // each time the page shows.
            await _appointmentEditViewModel.Initialize(_appointmentId, _appointmentAction, _isPrivate);
        }

        /// <summary>
        /// Navigates to patient selection
        /// </summary>
        private async void SelectPatientButton_OnClicked(object sender, EventArgs e)
        {
            PatientsListView patients = new PatientsListView(PatientCallBack);
            patients.SetViewModel(new PatientsViewModel());
            await Navigation.PushModalAsync(patients);
        }

        /// <summary>
        /// Patient selection implementation
        /// </summary>
        private async Task PatientCallBack(Patient patient)
        {
            // The modal list is closed before the chosen patient is applied.
            await Navigation.PopModalAsync();
            _appointmentEditViewModel.SetPatient(patient);
        }

        /// <summary>
        /// Cancels current patient selection
        /// </summary>
        private void CancelPatientButton_OnClicked(object sender, EventArgs e)
        {
            _appointmentEditViewModel.CancelPatientSelection();
        }

        /// <summary>
        /// Validate appointment edition
        /// </summary>
        private async void ValidateButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            bool result = await _appointmentEditViewModel.Validate();

            // Navigates back only when Validate returns true; on false the page stays open for
            // correction.
            if (result)
            {
                await Navigation.PopAsync();
            }
        }

        private async void RecurrenceCount_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;

            // Clamps the count to 1..52. Typing 60 sets the text to 52, which raises TextChanged
            // again with 52 and leaves it alone; both passes call CheckAppointments. Text that is
            // not an integer is left unchanged but still triggers the check.
            if (int.TryParse(entry.Text, out int count))
            {
                if (count > 52) entry.Text = 52.ToString();

                if (count < 1) entry.Text = 1.ToString();
            }

            await _appointmentEditViewModel.CheckAppointments();
        }

        private async void MotivesAssetsSelectorView_OnMotiveSelected(object sender, Motive e)
        {
            // MotiveSelected reports whether the motive ended up selected; only then is the
            // duration entry animated.
            bool isSelected = _appointmentEditViewModel.MotiveSelected(e);

            if (isSelected)
            {
                await AnimationHelper.FocusAnimation(DurationEntry);
            }
        }
    }
}
