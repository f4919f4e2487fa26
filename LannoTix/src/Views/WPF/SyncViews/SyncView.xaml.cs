/*
 * Split view whose detail area shows either a patient debts view or a patient sync view, chosen by
 * tapping the matching item, with the debts view loaded on first appearance.
 */
using LannoTix.Views.UserControls;
using LannoTix.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.WPF.SyncViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncView : SplitView
    {
        private bool _isInitialized;

        public SyncView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            if (!_isInitialized)
            {
                // The flag is set before the await so the initial view loads only on the first
                // appearance.
                _isInitialized = true;

                await this.SetView<PatientDebtsView>(PatientToBillItem);
            }
            base.OnAppearing();
        }

        private async void PatientToBill_OnTapped(object sender, System.EventArgs e)
        {
            await this.SetView<PatientDebtsView>(sender);
        }

        private async void PatientToSync_OnTapped(object sender, System.EventArgs e)
        {
            await this.SetView<SyncPatientView>(sender);
        }
    }
}
