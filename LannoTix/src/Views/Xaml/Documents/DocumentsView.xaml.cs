/*
 * Shows the documents list for a patient, or for the user when no patient id is given, using the
 * view model that the XAML sets as binding context. The first time the page appears it may open a
 * presentation modal, at most once per calendar day unless the user hid it, and then loads
 * documents. Later appearances reload the documents and clear the upload flag. Button handlers
 * pass sorting, downloading, deleting and creating documents to the view model or to new pages. A
 * shared _lock flag stops the sort and delete handlers from running at the same time.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Models.Local;
using LannoTix.Services;
using LannoTix.ViewModels.Documents;
using LannoTix.Views.UserControls;
using LannoTix.Views.Xaml.Documents.Presentation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentsView : ContentPage
	{
	    /// <summary>
	    /// Stays 0 with the parameterless constructor; NewDocument_OnTapped treats only values
	    /// above 0 as a patient id.
	    /// </summary>
	    private readonly int _patientId;
	    private readonly DocumentsViewModel _documentsViewModel;
	    /// <summary>
	    /// _lock is shared by the sort and both delete handlers, so a tap on any of them is ignored
	    /// while another is running.
	    /// </summary>
	    private bool _lock, _initialized;

        #region Constructor
        public DocumentsView()
	    {
	        InitializeComponent();

	        // The cast is placed after InitializeComponent, because that call is what assigns
	        // BindingContext from the XAML.
	        _documentsViewModel = (DocumentsViewModel) BindingContext;
	    }

	    public DocumentsView(int patientId)
	    {
	        _patientId = patientId;
	        InitializeComponent();

	        _documentsViewModel = (DocumentsViewModel) BindingContext;
	    }
	    #endregion

	    #region Overrides
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Later appearances, for example on returning from a pushed details or new-document
            // page, reload the list. The upload flag is cleared only after the reload.
            if (_initialized)
            {
                await _documentsViewModel.Initialize(_patientId);
                UploadService.HasNewUpload = false;
                return;
            }

            _initialized = true;
            var userSettings = UserSettings.Current;
            if (!userSettings.HideDocumentSlider)
            {
                // Only the dates are compared, so a view logged yesterday at 23:00 shows the
                // slider again today, while any earlier view today skips it.
                if(userSettings.LastDocumentSliderView.Date != MobileUnity.Resolve<IDateTimeService>().Now.Date)
                    await Navigation.PushModalAsync(new DocumentsPresentationView());
            }

            // Loading waits until the presentation push has finished, when there is one.
            await _documentsViewModel.Initialize(_patientId);
        }
        #endregion

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private async void OrderButton_OnClicked(object sender, EventArgs e)
        {
            if (_lock)
                return;
            _lock = true;
            try
            {
                await AnimationHelper.TapButtonAnimation(sender);
                await Navigation.PushModalAsync(new PickerView(_documentsViewModel.SortPicker));
            }
            finally
            {
                // Releasing the lock in finally keeps the buttons usable even if the animation or
                // navigation throws.
                _lock = false;
            }
        }

        private async void DownloadAllButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await _documentsViewModel.DownloadAll();
        }

        private void FileItemView_OnSelectionChanged(object sender, FileViewModel e)
        {
            _documentsViewModel.UpdateSelection();
        }

        private async void FileItemView_OnOpen(object sender, FileViewModel e)
        {
            await Navigation.PushAsync(new DocumentDetailsView(e.File.Id));
        }

        private void CancelDeletion_OnClicked(object sender, EventArgs e)
        {
            _documentsViewModel.CancelSelection();
        }

        private async void DeleteLocalButton_OnClicked(object sender, EventArgs e)
        {
            if (_lock)
                return;
            _lock = true;
            try
            {
                await AnimationHelper.TapButtonAnimation(sender);
                await _documentsViewModel.DeleteLocally();
            }
            finally
            {
                _lock = false;
            }
        }

        private async void DeleteRemoteButton_OnClicked(object sender, EventArgs e)
        {
            if (_lock)
                return;
            _lock = true;
            try
            {
                await AnimationHelper.TapButtonAnimation(sender);
                // The remote deletion runs only when the user picks "Continuer", the accept
                // button, for which DisplayAlert returns true.
                if (await DisplayAlert("Suppression",
                    "Vous êtes sur le point de supprimer définitivement vos fichiers de votre compte MonRdvKiné.",
                    "Continuer", "Annuler"))
                {
                    await _documentsViewModel.DeleteRemote();
                }
            }
            finally
            {
                _lock = false;
            }
        }

        private async void NewDocument_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            // For example, a page built with id 12 opens the new-document page for patient 12,
            // while id 0 passes null.
            if (_patientId > 0)
            {
                await Navigation.PushAsync(new NewDocumentView(false, _patientId, NewDocumentAction.None));
            }
            else
            {
                await Navigation.PushAsync(new NewDocumentView(false, null, NewDocumentAction.None));
            }
        }
    }
}
