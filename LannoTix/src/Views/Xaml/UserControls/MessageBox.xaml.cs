/*
 * Displays a message banner bound to a MessageBoxViewModel and restyles it by message type. When
 * the binding context changes, it moves its PropertyChanged subscription to the new view model. A
 * change to Message shows or hides the banner through SafeScaleAndVisibilityTo, and a change to
 * MessageType restyles it on the main thread. The close button and a tap both reset the view model
 * and hide the banner. A tapped push notification first opens its target page in a modal that has
 * its own close item.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using LannoTix.Helpers;
using LannoTix.Views.PagesBase;
using Mobile.Core.Models.Api;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageBox : ContentView
    {
        /// <summary>
        /// Backing fields for plain CLR properties: they raise OnPropertyChanged but are not
        /// BindableProperty fields.
        /// </summary>
        private bool _showCloseButton;
        private Color _boxColor;
        private Color _textColor;
        /// <summary>
        /// Colour per message type. Warning and WorkInProgress share one value, and push
        /// notifications use a literal in SetMessageBoxColors.
        /// </summary>
        private const string WarningColor = "#8a6d3b";
        private const string DangerColor = "#a94442";
        private const string SuccessColor = "#3c763d";
        private const string InfoColor = "#31708f";
        private const string WorkInProgressColor = "#8a6d3b";
        private ViewModels.MessageBoxViewModel _messageBoxViewModel;

        public MessageBox()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.UWP)
            {
                CloseButton.WidthRequest = 50;
            }
        }

        /// <summary>
        /// Detaching from the previous view model first means a replaced context no longer drives
        /// this view. If the new context is not a MessageBoxViewModel, the field becomes null and
        /// no changes are handled.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_messageBoxViewModel != null)
            {
                _messageBoxViewModel.PropertyChanged -= MessageBoxViewModelOnPropertyChanged;
            }

            _messageBoxViewModel = BindingContext as ViewModels.MessageBoxViewModel;
            if (_messageBoxViewModel != null)
            {
                _messageBoxViewModel.PropertyChanged += MessageBoxViewModelOnPropertyChanged;
            }
        }

        private async void MessageBoxViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof is resolved at compile time to "Message", so this comparison never
            // dereferences the field, and the null check below is still needed.
            if (e.PropertyName == nameof(_messageBoxViewModel.Message))
            {
                if (_messageBoxViewModel == null)
                {
                    return;
                }
                // A non-empty message shows the banner; a null or empty one hides it.
                await this.SafeScaleAndVisibilityTo(!string.IsNullOrEmpty(_messageBoxViewModel.Message));
            }
            else if (e.PropertyName == nameof(_messageBoxViewModel.MessageType))
            {
                if (_messageBoxViewModel == null)
                {
                    return;
                }
                // Colours are applied on the main thread because PropertyChanged may be raised
                // from a background thread. SetMessageBoxColors also sets CloseButton.IsVisible from
                // ShowCloseButton, hides it for the spinner, or forces it on for push notifications.
                App.InvokeOnMainThread(() => SetMessageBoxColors());
            }
        }

        /// <summary>
        /// Every styled property is reset before the switch. Without this, moving away from
        /// WorkInProgress or PushNotification would leave the spinner, end alignment, regular icon
        /// style or bottom margin in place. An unknown MessageType throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void SetMessageBoxColors()
        {
            Icon.IsVisible = true;
            ActivityIndicator.IsVisible = false;
            VerticalOptions = LayoutOptions.Start;
            Icon.AwesomeStyle = AwesomeStyle.Solid;
            CloseButton.IsVisible = ShowCloseButton;
            Margin = new Thickness(0);
            switch (_messageBoxViewModel.MessageType)
            {
                case MessageType.Warning:
                    SetColorAndIcon(WarningColor, AwesomeCharV5.ExclamationTriangle);
                    break;
                case MessageType.Danger:
                    SetColorAndIcon(DangerColor, AwesomeCharV5.TimesCircle);
                    break;
                case MessageType.Success:
                    SetColorAndIcon(SuccessColor, AwesomeCharV5.CheckCircle);
                    break;
                case MessageType.Information:
                // None shares the information styling. Close sets MessageType to None, so a
                // cleared banner is styled as information.
                case MessageType.None:
                    SetColorAndIcon(InfoColor, AwesomeCharV5.InfoCircle);
                    break;
                case MessageType.WorkInProgress:
                    SetColorAndIcon(WorkInProgressColor, AwesomeCharV5.ExclamationTriangle);
                    Icon.IsVisible = false;
                    ActivityIndicator.IsVisible = true;
                    CloseButton.IsVisible = false;
                    break;
                // Example: a push notification becomes blue with a bell icon. It is aligned to the
                // bottom with a 20-unit bottom margin, and its close button shows even when
                // ShowCloseButton is false.
                case MessageType.PushNotification:
                    SetColorAndIcon("#1976D2", AwesomeCharV5.Bell);
                    VerticalOptions = LayoutOptions.End;
                    Icon.AwesomeStyle = AwesomeStyle.Regular;
                    Margin = new Thickness(0, 0, 0, 20);
                    CloseButton.IsVisible = true;
                    break;
                default: 
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// One parsed colour is applied to the frame border, the BoxView background, the text, the
        /// close button and the icon.
        /// </summary>
        private void SetColorAndIcon(string colorHex, AwesomeCharV5 icon)
        {
            var color = Color.FromHex(colorHex);
            BoxFrame.BorderColor = color;
            BoxView.BackgroundColor = color;
            MessageBoxContent.TextColor = color;
            CloseButton.TextColor = color;
            Icon.TextColor = color;
            Icon.Icon = icon;
        }

        /// <summary>
        /// Example: with ShowCloseButton true and WorkInProgress, the button is hidden; for any
        /// other type it follows the flag. Unlike SetMessageBoxColors, this does not force the
        /// button on for push notifications.
        /// </summary>
        public void UpdateCloseButtonVisibility(MessageType messageType)
        {
            CloseButton.IsVisible = messageType != MessageType.WorkInProgress && _showCloseButton;
        }

        /// <summary>
        /// The setter writes straight to CloseButton only when the value changes; a later
        /// MessageType change can override that visibility through SetMessageBoxColors.
        /// </summary>
        public bool ShowCloseButton
        {
            get => _showCloseButton;
            set
            {
                if (_showCloseButton != value)
                {
                    _showCloseButton = value;
                    OnPropertyChanged(nameof(ShowCloseButton));
                    CloseButton.IsVisible = value;
                }
            }
        }

        /// <summary>
        /// This colours the view's own background, not the BoxView that SetColorAndIcon colours.
        /// </summary>
        public Color BoxColor
        {
            get => _boxColor;
            set
            {
                if (_boxColor != value)
                {
                    _boxColor = value;
                    OnPropertyChanged(nameof(BoxColor));
                    BackgroundColor = value;
                }
            }
        }

        /// <summary>
        /// This leaves the close button's colour unchanged, and SetMessageBoxColors overwrites both
        /// colours on the next type change.
        /// </summary>
        public Color TextColor
        {
            get => _textColor;
            set
            {
                if (_textColor != value)
                {
                    _textColor = value;
                    OnPropertyChanged(nameof(TextColor));
                    MessageBoxContent.TextColor = value;
                    Icon.TextColor = value;
                }
            }
        }

        private async void Button_OnClicked(object sender, EventArgs e)
        {
            // The direct cast requires the binding context to be a MessageBoxViewModel.
            var vm = (ViewModels.MessageBoxViewModel) BindingContext;
            await Close(vm);
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            var vm = (ViewModels.MessageBoxViewModel) BindingContext;
            // Only a push notification with PushData opens a page; in every other case, or when no
            // page is found, the tap just closes the banner.
            if (vm.MessageType == MessageType.PushNotification && vm.PushData != null)
            {
                var page = await PushNotificationHelper.GetPageToOpen(vm.PushData);
                if (page != null)
                {
                    // The modal has no other close control here, so this item is added and its
                    // handler pops the modal.
                    var toolbar = new AwesomeToolbarItem(AwesomeCharV5.Times);
                    toolbar.Clicked += ToolbarOnClicked;
                    page.ToolbarItems.Add(toolbar);
                    var modal = new NavigationPageBase(page);
                    await Navigation.PushModalAsync(modal);
                }
            }
            // This runs after the modal push completes, so the banner hides behind the opened
            // page.
            await Close(vm);
        }

        private async void ToolbarOnClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Clearing Message and MessageType may already trigger hiding and restyling through the
        /// handler if the view model raises PropertyChanged. The explicit hide call runs either
        /// way.
        /// </summary>
        private async Task Close(ViewModels.MessageBoxViewModel vm)
        {
            vm.Title = null;
            vm.Message = null;
            vm.MessageType = MessageType.None;
            await this.SafeScaleAndVisibilityTo(false);
        }
    }
}
