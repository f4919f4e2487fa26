/*
 * Code-behind for a Xamarin.Forms grid that takes its sync verification view model from the
 * binding context and forwards each button click to it: driver installs, retry, and data-file
 * upload.
 */
using System;
using LannoTix.ViewModels.Sync;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.WPF.SyncViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class SyncVerificationView : Grid
    {
        private SyncVerificationViewModel _syncVerificationViewModel;

        public SyncVerificationView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Caches the view model so handlers skip the cast; a null context casts to null, and
            // any other type throws.
            _syncVerificationViewModel = (SyncVerificationViewModel) BindingContext;
            base.OnBindingContextChanged();
        }

        private void DownloadOledb_OnClicked(object sender, EventArgs e)
        {
            // The OLE DB button passes true and the ODBC button passes false.
            _syncVerificationViewModel?.InstallDriver(true);
        }

        private void DownloadOdbc_OnClicked(object sender, EventArgs e)
        {
            _syncVerificationViewModel?.InstallDriver(false);
        }

        private async void Retry_OnClicked(object sender, EventArgs e)
        {
            await _syncVerificationViewModel.Retry();
        }

        private async void UploadDataFilesButton_OnClicked(object sender, EventArgs e)
        {
            if (_syncVerificationViewModel != null)
            {
                await _syncVerificationViewModel.UploadViewModel.Upload();
            }
        }
    }
}
