/*
 * Binds one file entry in a document list to its FileViewModel and keeps two icons in step with
 * it. One is the action button: trash when the file is local, download otherwise. The other is the
 * info label: a file-type icon, or a checkbox while selection mode is on. When the binding context
 * becomes a FileViewModel, the view subscribes to its PropertyChanged and redraws both icons. Taps
 * either toggle selection, raising SelectionChanged, or raise Open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Helpers;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Documents;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileItemView
    {
        /// <summary>
        /// Last FileViewModel bound to this view, kept so its PropertyChanged handler can be
        /// removed when another view model replaces it.
        /// </summary>
        private FileViewModel _fileViewModel;

        public event EventHandler<FileViewModel> SelectionChanged;
        public event EventHandler<FileViewModel> Open;

        public FileItemView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            if (BindingContext is FileViewModel fileViewModel)
            {
                // Detaching the previous view model first keeps a recycled cell from reacting to
                // changes on a file it no longer shows.
                if (_fileViewModel != null)
                {
                    _fileViewModel.PropertyChanged -= FileViewModelOnPropertyChanged;
                }

                _fileViewModel = fileViewModel;
                _fileViewModel.PropertyChanged += FileViewModelOnPropertyChanged;
                // Both icons are drawn right away, because PropertyChanged only reports later
                // changes.
                SetActionIcon();
                SetInfoIcon();
            }

            base.OnBindingContextChanged();
        }

        private void FileViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three properties affect what this view draws; any other property name is
            // ignored.
            switch (e.PropertyName)
            {
                case nameof(_fileViewModel.IsLocal):
                    SetActionIcon();
                    break;
                case nameof(_fileViewModel.IsSelected):
                case nameof(_fileViewModel.IsSelecting):
                    SetInfoIcon();
                    break;
            }
        }

        private void SetActionIcon()
        {
            if (_fileViewModel.IsLocal)
            {
                // Local files get a filled primary button with a trash icon, and remote files an
                // outlined one with a download icon.
                ActionButton.BackgroundColor = Theme.Primary;
                ActionButton.ButtonColor = Color.White;
                ActionButton.Icon = AwesomeCharV5.FasTrash;
            }
            else
            {
                ActionButton.BackgroundColor = Color.White;
                ActionButton.ButtonColor = Theme.Primary;
                ActionButton.Icon = AwesomeCharV5.FasDownload;
            }
        }

        private void SetInfoIcon()
        {
            // Outside selection mode the label shows the file-type icon from
            // Dictionaries.FileIcons, falling back to the FileType.Unknow entry when the type has
            // no key.
            if (_fileViewModel.IsSelecting == false)
            {
                try
                {
                    // en cas d'erreur sur le type du fichier on met un générique
                    AwesomeLabelV5.Icon = Dictionaries.FileIcons[_fileViewModel.File.FileType];
                }
                catch (KeyNotFoundException)
                {
                    AwesomeLabelV5.Icon = Dictionaries.FileIcons[FileType.Unknow];
                }
            }
            else
            {
                // In selection mode the label becomes a checked or empty square matching
                // IsSelected.
                AwesomeLabelV5.Icon = _fileViewModel.IsSelected ? AwesomeCharV5.RegSquareCheck : AwesomeCharV5.RegSquare;
            }
        }

        private async void DownloadButton_OnClicked(object sender, EventArgs e)
        {
            // The tap animation is awaited first, so the visualize or download work starts only
            // after it completes.
            await AnimationHelper.TapButtonAnimation(sender);
            await _fileViewModel.VisualizeOrDownload();
        }

        private void Select_OnTapped(object sender, EventArgs e)
        {
            ChangeSelection();
        }

        private void ChangeSelection()
        {
            // Flipping IsSelected also raises PropertyChanged, which redraws the checkbox before
            // listeners receive SelectionChanged.
            _fileViewModel.IsSelected = !_fileViewModel.IsSelected;
            SelectionChanged?.Invoke(this, _fileViewModel);
        }

        private void TapItem_OnTapped(object sender, EventArgs e)
        {
            // si on est en mode selection, l'event click sert à changer la sélection
            // sinon il permet d'ouvrir le document
            if (_fileViewModel.IsSelecting)
            {
                ChangeSelection();
            }
            else
            {
                Open?.Invoke(this, _fileViewModel);
            }
        }
    }
}
