/*
 * Holds the support form's title and message, checks that both are filled in, and posts them to
 * the contact endpoint. SendMessage calls ValidateForm before anything else, so the error flags
 * are updated even when a send is already in flight. The request carries the contact type fixed at
 * construction. Setters raise change notifications only when the value actually differs.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Api;
using LannoTix.Models.Local;

namespace LannoTix.ViewModels
{
    /// <summary>
    /// View model for the support message form; sends the title and text along with platform, user
    /// and app version.
    /// </summary>
    public class ContactViewModel : PageViewModelBase
    {

        /// <summary>
        /// Set once in the constructor and copied into every request as its Type.
        /// </summary>
        private readonly ContactType _type;
        /// <summary>
        /// Read and set by SendMessage before posting, and cleared in its finally block.
        /// </summary>
        private volatile bool _executing;

        private string _title;
        private string _message;

        private bool _isTitleValid;
        private bool _isMessageValid;
        private bool _testResponse;

        public ContactViewModel(ContactType type)
        {
            _type = type;
            // Both flags start true, so no field is flagged as invalid before ValidateForm first
            // runs.
            IsTitleValid = true;
            IsMessageValid = true;
        }

        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison means a change of letter case alone still counts as a new
                // value and raises a notification. Setting null over null returns early.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }
        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                {
                    return;
                }

                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public bool IsTitleValid
        {
            get => _isTitleValid;
            set
            {
                if (_isTitleValid == value)
                {
                    return;
                }

                _isTitleValid = value;
                RaisePropertyChanged(nameof(IsTitleValid));
            }
        }

        public bool IsMessageValid
        {
            get => _isMessageValid;
            set
            {
                if (_isMessageValid == value)
                {
                    return;
                }

                _isMessageValid = value;
                RaisePropertyChanged(nameof(IsMessageValid));
            }
        }

        public bool TestResponse
        {
            get => _testResponse;
            set
            {
                if (_testResponse == value)
                {
                    return;
                }

                _testResponse = value;
                RaisePropertyChanged(nameof(TestResponse));
            }
        }

        public async Task<bool> SendMessage()
        {
            // An invalid form returns false without touching the in-flight flag or the network.
            if (!ValidateForm())
            {
                return false;
            }

            // Blocks a second send while one is in flight. The flag is reset whether the post
            // completes or throws.
            if (_executing)
            {
                return false;
            }

            _executing = true;

            try
            {
                // Platform joins the runtime platform and the idiom with a space, e.g. "iOS
                // Phone". Username falls back to the global last username when the current user
                // settings are null or have no username.
                var model = new ContactApiModel
                {
                    Application = "MonRdvKiné",
                    Title = Title,
                    Text = Message,
                    Type = _type,
                    Platform = Xamarin.Forms.Device.RuntimePlatform + " " + Xamarin.Forms.Device.Idiom.ToString(),
                    Username = UserSettings.Current?.Username ?? GlobalSettings.Current?.LastUsername,
                    Version = MobileUnity.Resolve<IDeviceApi>().Version
                };

                // An exception from the post is not caught here and propagates to the caller.
                var message = await WebApiHelper.PostAsync(model, ApiAccessPoint.Contact);

                // Only a 200 status counts as sent; any other success code is reported as failure.
                return message.StatusCode == System.Net.HttpStatusCode.OK;
            }
            finally
            {
                _executing = false;
            }
        }

        /// <summary>
        /// Both fields are always checked, so both error flags are updated even when the first one
        /// fails.
        /// </summary>
        public bool ValidateForm()
        {
            // IsNullOrEmpty does not trim, so text made only of spaces counts as valid while null
            // or "" does not.
            IsMessageValid = !string.IsNullOrEmpty(Message);
            IsTitleValid = !string.IsNullOrEmpty(Title);

            return IsMessageValid && IsTitleValid;
        }
    }
}
