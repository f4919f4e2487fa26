/*
 * Shows the details of one document in a Xamarin.Forms page, keyed by the document id passed to
 * the constructor. The view model comes from the binding context set up by the XAML. The page
 * listens to its PropertyChanged events to refresh the file-type icon whenever FileViewModel is
 * replaced. Data is loaded each time the page appears. The buttons and the icon tap hand
 * downloading, viewing and deletion to the view model, while Edit opens a separate page for the
 * same id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FFImageLoading.Forms;
using LannoTix.Helpers;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Documents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentDetailsView : ContentPage
    {
        private readonly int _documentId;
        private readonly DocumentDetailsViewModel _documentDetailsViewModel;

        public DocumentDetailsView(int documentId)
        {
            _documentId = documentId;
            InitializeComponent();
            // The cast has to come after InitializeComponent, which is where the XAML sets
            // BindingContext; if the context is of another type, this line throws
            // InvalidCastException.
            _documentDetailsViewModel = (DocumentDetailsViewModel)BindingContext;
            _documentDetailsViewModel.PropertyChanged += DocumentDetailsViewModelOnPropertyChanged;
        }

        #region INIT
        private void DocumentDetailsViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DocumentDetailsViewModel.FileViewModel))
            {
                SetInfoIcon();
            }
        }

        private void SetInfoIcon()
        {
            try
            {
                // Only a file type missing from the dictionary is caught, and it falls back to the
                // Unknow icon.
                AwesomeLabelV5.Icon = Dictionaries.FileIcons[_documentDetailsViewModel.FileViewModel.File.FileType];
            }
            catch (KeyNotFoundException)
            {
                AwesomeLabelV5.Icon = Dictionaries.FileIcons[FileType.Unknow];
            }
        }
        #endregion

        #region OnAppearing
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Because this runs on every appearance, coming back from the edit page reloads the
            // document.
            await _documentDetailsViewModel.Initialize(_documentId);
        }
        #endregion

        #region GestureRecognizers et Click
        private async void Edit_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new UpdateDocumentInfoView(_documentId));
        }

        private async void Download_OnClicked(object sender, EventArgs e)
        {
            await _documentDetailsViewModel.FileViewModel.Download();
        }

        private async void Visualize_OnClicked(object sender, EventArgs e)
        {
            await _documentDetailsViewModel.FileViewModel.VisualizeOrDownload();
        }

        private async void Delete_OnClicked(object sender, EventArgs e)
        {
            const string localDeleteAction = "uniquement sur cet appareil";
            const string remoteDeleteAction = "définitivement du compte";

            // The returned text is compared with the two constants, so cancelling or dismissing
            // the sheet matches neither and nothing happens.
            var action = await DisplayActionSheet("Supprimer le fichier...", "Annuler", null, localDeleteAction,
                remoteDeleteAction);

            if (action == localDeleteAction)
            {
                await _documentDetailsViewModel.DeleteLocally();
            }
            else if (action == remoteDeleteAction)
            {
                // The page is closed only when the remote delete reports success; a local delete
                // leaves it open.
                if (await _documentDetailsViewModel.DeleteRemote())
                {
                    await Navigation.PopAsync();
                }
            }
        }

        private async void IconTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The tap animation finishes before the file is opened or downloaded.
            await Mobile.Forms.Core.Views.Utils.AnimationHelper.TapButtonAnimation(sender);
            await _documentDetailsViewModel.FileViewModel.VisualizeOrDownload();
        }
        #endregion
    }
}
