/*
 * Scrollable sync error screen whose button click starts an upload through the bound
 * ErrorViewModel's UploadViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LannoTix.Views.UserControls;
using LannoTix.ViewModels.Sync;

namespace LannoTix.Views.WPF.SyncViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncErrorView : ScrollView
    {
        public SyncErrorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handlers must return void, so the upload is awaited inside an async void method.
        /// </summary>
        private async void UploadDataFilesButton_OnClicked(object sender, EventArgs e)
        {
            var viewModel = (ErrorViewModel)BindingContext;
            // With no binding context yet, the click does nothing.
            if (viewModel != null)
            {
                await viewModel.UploadViewModel.Upload();
            }
        }
    }
}
