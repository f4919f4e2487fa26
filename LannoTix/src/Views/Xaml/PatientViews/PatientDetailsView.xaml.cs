/*
 * Code-behind for a patient details page whose handlers open mail or a map for the patient, or
 * push pages for the summary, edits, appointments, documents, photos and notes. Some handlers read
 * the PatientViewModel in BindingContext, while others use an id cached by SetViewModel, which
 * must run before those buttons are used.
 */
using System;
using Xamarin.Forms;
using LannoTix.ViewModels;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.Xaml.Documents;
using LannoTix.Views.Xaml.Notes;
using LannoTix.Views.Xaml.UserControls;

namespace LannoTix.Views.Xaml.PatientViews
{
    public partial class PatientDetailsView : ContentPage
    {
        /// <summary>
        /// Chosen once, when the class is first used, from App.ScreenWidth: at most 320 gives 40,
        /// at most 480 gives 56, at most 640 gives 72, otherwise 108. For example, a width of 400
        /// yields 56.
        /// </summary>
        private static readonly int ButtonWidthRequest = App.ScreenWidth <= 320 ? 40 : (App.ScreenWidth <= 480 ? 56 : (App.ScreenWidth <= 640 ? 72 : 108));
        /// <summary>
        /// Stays 0 until SetViewModel runs, and the edit, new appointment and photo handlers pass
        /// this value instead of reading BindingContext.
        /// </summary>
        private int _patientId = 0;


        public PatientDetailsView()
        {
            InitializeComponent();

            // Only Android buttons get the screen-based width, and other platforms keep their
            // existing width requests.
            if (Device.RuntimePlatform == Device.Android)
            {
                SummaryButton.WidthRequest = ButtonWidthRequest;
                EmailButton.WidthRequest = ButtonWidthRequest;
                AddressButton.WidthRequest = ButtonWidthRequest;
            }
        }

        private async void EmailButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            
            // A null link anywhere in the chain, or an empty address, skips the Mail call.
            var mailTo = ((PatientViewModel)BindingContext)?.Relation?.Patient?.MailAddress;
            if (!string.IsNullOrEmpty(mailTo))
                MobileUnity.Resolve<IDeviceApi>().Mail(mailTo, string.Empty, string.Empty, false);
        }

        private async void SummaryButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            // The direct cast requires BindingContext to be a PatientViewModel, and its id and
            // name go to the summary page.
            var viewModel = (PatientViewModel) BindingContext;
            await Navigation.PushAsync(new PatientMailSummaryView(viewModel.PatientId, viewModel.PatientName));
        }

        private void AddressButton_OnClicked(object sender, EventArgs e)
        {
            var patient = ((PatientViewModel) BindingContext)?.Relation?.Patient;
            if (patient == null) return;
            // Address, zipcode and city are joined with single spaces, and the same string is
            // passed as both arguments to Map.
            var address = $@"{patient.Address} {patient.Zipcode} {patient.City}";
            MobileUnity.Resolve<IDeviceApi>().Map(address, address);
        }

        public void SetViewModel(PatientViewModel patientViewModel)
        {
            // Only the id is kept, so a later change of BindingContext does not update it.
            _patientId = patientViewModel.PatientId;
        }

        private async void Modify_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PatientEditView(_patientId));
        }

        private async void NewAppointment_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewAppointment(_patientId, false));
        }

        private async void ViewDocumentsButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            var viewModel = (PatientViewModel) BindingContext;
            await Navigation.PushAsync(new DocumentsView(viewModel.PatientId));
        }

        private async void TakePhotoActionButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewDocumentView(false, _patientId, NewDocumentAction.TakePhoto));
        }

        private async void PickPhotoActionButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewDocumentView(false, _patientId, NewDocumentAction.PickPhoto));
        }

        private async void ViewNotesButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            var viewModel = (PatientViewModel) BindingContext;
            await Navigation.PushAsync(new NotesListView(viewModel.PatientId));
        }

        private async void NewNoteButton_OnClicked(object sender, EventArgs e)
        {
            var viewModel = (PatientViewModel) BindingContext;
            await Navigation.PushAsync(new CreateOrUpdateNoteView(viewModel.PatientId));
        }

        private async void PhonePanel_OnLoadAppointments(object sender, EventArgs e)
        {
            // Appointments load only when the phone panel raises this event.
            await ((PatientViewModel) BindingContext).LoadAppointmentsAsync();
        }

    }
}
