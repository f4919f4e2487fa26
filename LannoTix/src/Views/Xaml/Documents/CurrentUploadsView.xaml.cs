/*
 * Page bound to an upload service that lets the user retry uploads one at a time or all at once,
 * call the service's Clean, open a new document page or go back. The service is resolved from the
 * container once per page and serves as both the binding context and the target of every handler.
 */
using System;
using Mobile.Core.Helpers;
using LannoTix.Services;
using LannoTix.ViewModels.Documents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mobile.Forms.Core.Views.Utils;

namespace LannoTix.Views.Xaml.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrentUploadsView : ContentPage
    {
        /// <summary>
        /// Only passed on to the new-document page, and may be null.
        /// </summary>
        private readonly int? _patientId;
        private readonly UploadService _uploadService;
        public CurrentUploadsView(int? patientId)
        {
            _patientId = patientId;
            InitializeComponent();

            _uploadService = MobileUnity.Resolve<UploadService>();
            BindingContext = _uploadService;
        }

        protected override async void OnAppearing()
        {
            // Awaited before base.OnAppearing, so initialization runs first each time the page
            // appears.
            await _uploadService.Initialize();

            base.OnAppearing();
        }

        private async void NewDocument_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new NewDocumentView(true, _patientId, NewDocumentAction.None));
        }

        private async void BackButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PopAsync();
        }

        private async void Retry_OnClicked(object sender, EventArgs e)
        {
            // The tapped control's binding context is taken as that row's upload view model, and
            // the cast throws if it is another type.
            var uploadFileViewModel = (UploadFileViewModel)((VisualElement)sender).BindingContext;
            await _uploadService.Retry(uploadFileViewModel);
        }

        private async void CleanButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            _uploadService.Clean();
        }

        private async void RetryAll_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // Retry with no argument, unlike the per-row handler above.
            await _uploadService.Retry();
        }
    }
}
