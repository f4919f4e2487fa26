/*
 * Shows patient debts in a Xamarin.Forms Grid, taking its view model from the XAML binding context
 * and forwarding lifecycle and UI events to it. The first OnAppearing initializes the view model,
 * the picker re-filters, the refresh button reloads, and the upload button calls the nested upload
 * view model.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Interfaces.Views;
using LannoTix.ViewModels.Sync;
using LannoTix.Views.PagesBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.WPF.SyncViews {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientDebtsView : Grid, IWrappedView {

        private readonly PatientDebtsViewModel _patientDebtsViewModel;

        private bool             _isInitialized;
        private ContentPageBase _parentPage;

        public PatientDebtsView() {
            InitializeComponent();
            // The cast assumes the XAML sets BindingContext to a PatientDebtsViewModel; any other
            // type throws InvalidCastException here.
            _patientDebtsViewModel = (PatientDebtsViewModel) BindingContext;
        }

        public string Title => "Patients à facturer";

        public async Task OnAppearing() {
            // The flag is set before awaiting, so later appearances skip initialization even while
            // Initialize is still running or after it fails.
            if ( _isInitialized ) return;
            _isInitialized = true;
            await _patientDebtsViewModel.Initialize();
        }

        public Task OnDisappearing() {
            return Task.CompletedTask;
        }

        public ContentPageBase ParentPage {
            get { return _parentPage; }
            set {
                // Reassigning the same page raises no PropertyChanged.
                if ( Equals( _parentPage, value ) ) return;
                _parentPage = value;
                OnPropertyChanged();
            }
        }

        private void Picker_OnSelectedIndexChanged( object sender, EventArgs e ) {
            _patientDebtsViewModel?.FilterPatientDebts();
        }

        private async void RefreshButton_OnClicked( object sender, EventArgs e ) {
            await _patientDebtsViewModel.Refresh();
        }

        private async void UploadDataFilesButton_OnClicked( object sender, EventArgs e ) {
            await _patientDebtsViewModel.UploadViewModel.Upload();
        }

    }
}
