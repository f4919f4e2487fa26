/*
 * Lets the user take or pick a photo for a new document and then send it now or later, with the
 * work delegated to the view model that the XAML sets as the binding context. On first appearance
 * it runs the photo action the caller asked for and then loads data for the given patient. The
 * button handlers share one tap lock, so only one action runs at a time. After a successful send,
 * navigation either pops back or swaps the new-document pages for the uploads list.
 */
using System;
using LannoTix.Extensions;
using LannoTix.ViewModels.Documents;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Views.Xaml.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewDocumentView : ContentPage
    {
        private readonly bool _isFromUpload;
        private readonly NewDocumentViewModel _newDocumentViewModel;
        private readonly int? _patientId;
        private readonly NewDocumentAction _action;
        /// <summary>
        /// OnAppearing runs each time the page becomes visible again, for example after returning
        /// from the camera, so this flag keeps the start-up work to the first appearance.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Set while a handler is awaiting, so repeated taps are ignored until that handler
        /// finishes.
        /// </summary>
        private bool _tapLock;

        public NewDocumentView(bool isFromUpload, int? patientId, NewDocumentAction action = NewDocumentAction.None)
        {
            _patientId = patientId;
            _action = action;
            _isFromUpload = isFromUpload;
            InitializeComponent();
            // The view model is read from the binding context created by InitializeComponent, so
            // this cast must come after that call.
            _newDocumentViewModel = (NewDocumentViewModel) BindingContext;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            // The requested photo action runs before the patient initialization. None does
            // nothing, and any other unlisted value throws.
            switch (_action)
            {
                case NewDocumentAction.TakePhoto:
                    await _newDocumentViewModel.TakePhoto();
                    break;
                case NewDocumentAction.PickPhoto:
                    await _newDocumentViewModel.PickPhoto();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case NewDocumentAction.None:
                    break;
            }

            // Without a patient id, the view model is not initialized here.
            if (_patientId != null)
            {
                await _newDocumentViewModel.Initialize(_patientId.Value);
            }
        }

        private async void TakePhoto_OnClicked(object sender, EventArgs e)
        {
            if (_tapLock)
            {
                return;
            }

            _tapLock = true;
            await AnimationHelper.TapButtonAnimation(sender);
            await _newDocumentViewModel.TakePhoto();
            _tapLock = false;
        }

        private async void PickPhoto_OnClicked(object sender, EventArgs e)
        {
            if (_tapLock)
            {
                return;
            }

            _tapLock = true;
            await AnimationHelper.TapButtonAnimation(sender);
            await _newDocumentViewModel.PickPhoto();
            _tapLock = false;
        }

        private async void SendButton_OnClicked(object sender, EventArgs e)
        {
            if (_tapLock)
            {
                return;
            }

            _tapLock = true;
            try
            {
                await AnimationHelper.TapButtonAnimation(sender);
                if (await _newDocumentViewModel.Send())
                {
                    // The page is left only when Send reports success; otherwise the user stays on
                    // the form.
                    await PopPage();
                }
            }
            finally
            {
                // Releasing the lock in finally keeps the buttons usable even if the animation or
                // the send throws.
                _tapLock = false;
            }
        }

        private async void SendLaterButton_OnClicked(object sender, EventArgs e)
        {
            if (_tapLock)
            {
                return;
            }

            _tapLock = true;
            try
            {
                await AnimationHelper.TapButtonAnimation(sender);
                if (await _newDocumentViewModel.SendLater())
                {
                    await PopPage();
                }
            }
            finally
            {
                _tapLock = false;
            }
        }

        private async Task PopPage()
        {
            if (_isFromUpload)
            {
                await Navigation.PopAsync();
            }
            else
            {
                // The uploads view gets the selected patient's id, or null when no patient is
                // selected. The loop then removes every NewDocumentView, this page included, so
                // going back skips the form. ToList takes a copy because RemovePage changes the
                // stack during the loop.
                await Navigation.PushAsync(
                    new CurrentUploadsView(_newDocumentViewModel.SelectPatient.SelectedPatient?.Id));
                foreach (var page in Navigation.NavigationStack.Reverse().ToList())
                {
                    if (page is NewDocumentView)
                    {
                        Navigation.RemovePage(page);
                    }
                }
            }
        }
    }
}
