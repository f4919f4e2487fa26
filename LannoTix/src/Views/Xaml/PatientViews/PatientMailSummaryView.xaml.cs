/*
 * Shows a mail summary for one patient: the page takes its view model from the XAML binding
 * context, loads it with the patient id each time it appears, and closes itself only after a
 * successful send.
 */
using System;
using LannoTix.ViewModels.Patients;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.PatientViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientMailSummaryView
    {
        private readonly int _patientId;
        private readonly PatientMailSummaryViewModel _patientMailSummaryViewModel;

        public PatientMailSummaryView(int patientId, string vmPatientName)
        {
            _patientId = patientId;
            InitializeComponent();
            // The cast must follow InitializeComponent, because the XAML sets BindingContext
            // there.
            _patientMailSummaryViewModel = (PatientMailSummaryViewModel)BindingContext;
            PatientTitle.Text = vmPatientName;
        }

        protected async override void OnAppearing()
        {
            // Runs on every appearance, not just the first.
            await _patientMailSummaryViewModel.Initialize(_patientId);
            base.OnAppearing();
        }

        private async void Send_OnClicked(object sender, EventArgs e)
        {
            await Mobile.Forms.Core.Views.Utils.AnimationHelper.TapButtonAnimation(sender);

            // The page stays open when Send returns false.
            if (await _patientMailSummaryViewModel.Send())
                await Navigation.PopAsync();
        }
    }
}
