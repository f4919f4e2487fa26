using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api.Push;
using Mobile.Core.Models.Api;
using Mobile.Core.Views;

namespace LannoTix.ViewModels
{
    /// <summary>
    /// State of the banner every page shows (TemplateBase's MessageBox); an empty Message hides it.
    /// </summary>
    public class MessageBoxViewModel : PropertyNotification
    {
        private string _title;
        private string _message;
        private MessageType _messageType;
        private bool _showCloseButton;
        private PushNotificationDataModel _pushData;

        public string Title
        {
            get => _title;
            set
            {
                if (_title == value) return;
                _title = value;
                RaisePropertyChanged();
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (_message == value) return;
                _message = value;
                RaisePropertyChanged();
            }
        }

        public MessageType MessageType
        {
            get => _messageType;
            set
            {
                if (_messageType == value) return;
                _messageType = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowCloseButton
        {
            get => _showCloseButton;
            set
            {
                if (_showCloseButton == value) return;
                _showCloseButton = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The push notification shown, whose page opens when the banner is tapped.
        /// </summary>
        public PushNotificationDataModel PushData
        {
            get => _pushData;
            set
            {
                if (Equals(_pushData, value)) return;
                _pushData = value;
                RaisePropertyChanged();
            }
        }

        public void SetMessage(MessageType messageType, string message, bool showCloseButton = true)
        {
            Set(null, message, messageType, showCloseButton, null);
        }

        /// <summary>
        /// Shows why the service's last call failed.
        /// </summary>
        public void SetMessage(IWebServiceBase webService)
        {
            var message = string.IsNullOrWhiteSpace(webService.Message) ? webService.Client.GetErrorMessage() : webService.Message;
            Set(null, message, MessageType.Error, true, null);
        }

        public void SetMessage(IHaveMessages result)
        {
            Set(null, result.Message, result.IsSuccess ? MessageType.Success : MessageType.Error, true, null);
        }

        /// <summary>
        /// A push notification received while the app is open.
        /// </summary>
        public void SetMessage(PushNotificationDataModel pushData)
        {
            Set(pushData.Title, pushData.Body, MessageType.PushNotification, true, pushData);
        }

        public void Reset()
        {
            Set(null, null, MessageType.None, false, null);
        }

        private void Set(string title, string message, MessageType messageType, bool showCloseButton, PushNotificationDataModel pushData)
        {
            // The banner animates on these changes, so they are made on the UI thread; Message
            // goes last because it shows or hides the banner.
            App.InvokeOnMainThread(() =>
            {
                Title = title;
                PushData = pushData;
                ShowCloseButton = showCloseButton;
                MessageType = messageType;
                Message = message;
            });
        }
    }
}
