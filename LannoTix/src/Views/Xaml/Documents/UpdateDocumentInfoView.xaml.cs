/*
 * Edits a document's info through the view model that the XAML sets as binding context, loading it
 * with the given document id each time the page appears. When the view model announces a new
 * FileViewModel, the page picks an icon for that file type. The back button pops the page, and the
 * update button pops it only when the update succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LannoTix.Helpers;
using LannoTix.ViewModels.Documents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateDocumentInfoView : ContentPage
    {
        private readonly int _documentId;
        /// <summary>
        /// Set while a back tap runs, so repeated taps during the animation and pop are ignored.
        /// </summary>
        private bool _tapLock;
        private readonly UpdateDocumentInfoViewModel _updateDocumentInfoViewModel;

        public UpdateDocumentInfoView(int documentId)
        {
            _documentId = documentId;

            InitializeComponent();

            // The cast assumes InitializeComponent has set a BindingContext of this exact type.
            _updateDocumentInfoViewModel = (UpdateDocumentInfoViewModel)BindingContext;
            _updateDocumentInfoViewModel.PropertyChanged += DocumentDetailsViewModelOnPropertyChanged;
        }

        private void DocumentDetailsViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UpdateDocumentInfoViewModel.FileViewModel))
            {
                SetInfoIcon();
            }
        }

        protected override async void OnAppearing()
        {
            // Runs on every appearance, not only the first.
            await _updateDocumentInfoViewModel.Initialize(_documentId);
            base.OnAppearing();
        }

        private void SetInfoIcon()
        {
            try
            {
                // A file type missing from the dictionary throws KeyNotFoundException, which
                // selects the Unknow icon instead.
                AwesomeLabelV5.Icon = Dictionaries.FileIcons[_updateDocumentInfoViewModel.FileViewModel.File.FileType];
            }
            catch (KeyNotFoundException)
            {
                AwesomeLabelV5.Icon = Dictionaries.FileIcons[Models.Db.FileType.Unknow];
            }
        }

        private async void Back_OnClicked(object sender, EventArgs e)
        {
            if (_tapLock)
            {
                return;
            }

            _tapLock = true;

            await Mobile.Forms.Core.Views.Utils.AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PopAsync();

            _tapLock = false;
        }

        private async void UpdateButton_OnClicked(object sender, EventArgs e)
        {
            // On a false result the page stays open.
            if (await _updateDocumentInfoViewModel.Update())
            {
                await Navigation.PopAsync();
            }
        }
    }
}
