/*
 * Holds an error title and error text for a view to bind to, plus a reference to an upload view
 * model passed in by its owner. Owners clear both texts with Reset before starting work and fill
 * them with SetErrors when something fails. Each setter raises a change notification only when the
 * value really changes, so repeated identical errors do not refresh the view.
 */
using System;
using System.Net.Http;
using LannoTix.Interfaces;
using Mobile.Core.Messages;
using Mobile.Core.ViewModels;
using LannoTix.Models.Bridge;
using LannoTix.Interfaces.Sync;

namespace LannoTix.ViewModels.Sync
{
    public class ErrorViewModel : ViewModelBase
    {

        /// <summary>
        /// Leaves UploadViewModel null; only the other constructor sets it.
        /// </summary>
        public ErrorViewModel()
        {
        }

        public ErrorViewModel(UploadDataFilesViewModel uploadViewModel)
        {
            UploadViewModel = uploadViewModel;
        }

        private string _errors;

        public string Errors
        {
            get => _errors;
            set
            {
                // Ordinal comparison means a change in case alone counts as a new value and is
                // announced.
                if (string.Equals(_errors, value, StringComparison.Ordinal)) return;
                _errors = value;
                RaisePropertyChanged(nameof(Errors));
            }
        }

        private string _errorsTitle;

        public string ErrorsTitle
        {
            get => _errorsTitle;
            set
            {
                if (string.Equals(_errorsTitle, value, StringComparison.Ordinal)) return;
                _errorsTitle = value;
                RaisePropertyChanged(nameof(ErrorsTitle));
            }
        }

        private UploadDataFilesViewModel _uploadViewModel;

        public UploadDataFilesViewModel UploadViewModel
        {
            get => _uploadViewModel;
            set
            {
                // For a view model instance this is reference equality, so only assigning a
                // different instance raises the notification.
                if (Equals(_uploadViewModel, value)) return;
                _uploadViewModel = value;
                RaisePropertyChanged(nameof(UploadViewModel));
            }
        }

        /// <summary>
        /// Clearing to null rather than empty text lets a view tell "no error" apart from an error
        /// with a blank message.
        /// </summary>
        public void Reset()
        {
            Errors = null;
            ErrorsTitle = null;
        }

        public void SetErrors(string title, string errors)
        {
            ErrorsTitle = title;
            Errors = errors;
        }
    }

}
