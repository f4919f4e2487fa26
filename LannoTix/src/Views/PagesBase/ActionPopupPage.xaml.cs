/*
 * Builds a modal page whose content sits under a header grid. The header holds a close button in
 * column 0, a centered title in column 1 and an optional action button in column 2, and the
 * content goes into a horizontally padded ScrollView below it. Subclasses set HeaderBackground,
 * HeaderForeground, PopupTitle and optionally an action button, then call SetContent, which reads
 * those values once through GetHeader. An action button set before SetContent is held and placed
 * when the header is built; one set afterward replaces the current button in place.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.PagesBase
{
    public class ActionPopupPage : ContentPage
    {
        /// <summary>
        /// Recreated by every GetHeader call and null until the first one.
        /// </summary>
        private Grid _header;

        private Color _headerBackground;

        private Color _headerForeground;

        private string _popupTitle;

        private Button _actionButton;

        private int _marginRight;

        protected Label TitleLabel;

        public ActionPopupPage()
        {
            HeaderForeground = Color.White;
        }

        protected void SetContent(View content)
        {
            var mainContainer = new StackLayout();
            var header = GetHeader();

            mainContainer.Children.Add(header);

            var scv = new ScrollView
            {
                Padding = new Thickness(10, 0),
                Content = content
            };

            mainContainer.Children.Add(scv);

            Content = mainContainer;

            // Not awaited. The base version completes at once, and subclasses override it to
            // animate.
            AnimateInAsync();
        }

        protected Color HeaderBackground
        {
            get => _headerBackground;
            // Only raises a change notification; a header already built keeps the color it was
            // built with.
            set
            {
                if (_headerBackground == value)
                {
                    return;
                }

                _headerBackground = value;

                OnPropertyChanged();
            }
        }

        protected Color HeaderForeground
        {
            get => _headerForeground;
            set
            {
                if (_headerForeground == value)
                {
                    return;
                }

                _headerForeground = value;

                OnPropertyChanged();
            }
        }

        protected string PopupTitle
        {
            get => _popupTitle;
            set
            {
                // The comparison is ordinal, so a null title and an empty title count as
                // different.
                if (string.Equals(_popupTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _popupTitle = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A marginRight above zero replaces the button's margin with a right-only margin;
        /// otherwise the button keeps its own margin.
        /// </summary>
        protected void SetActionButton(Button button, int marginRight = 0)
        {
            _marginRight = marginRight;
            if (_header != null)
            {
                // Takes the previously held button out of the header before the new one goes into
                // column 2.
                RemoveActionButton();

                if (marginRight > 0)
                {
                    button.Margin = new Thickness(0, 0, marginRight, 0);
                }

                _header.Children.Add(button, 2, 0);
            }

            _actionButton = button;
        }

        protected void RemoveActionButton()
        {
            if (_actionButton != null)
            {
                // Leaves _actionButton set, so a later GetHeader adds the same button again.
                _header?.Children.Remove(_actionButton);
            }
        }

        protected Grid GetHeader()
        {
            // iOS gets 20 units of top padding; other platforms get none.
            _header = new Grid
            {
                BackgroundColor = HeaderBackground,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness(0, 0, 0, 0)
            };

            _header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            _header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            
            var closeButton = new AwesomeButtonV5
            {
                Icon = AwesomeCharV5.Times,
                TextColor = HeaderForeground
            };

            closeButton.Clicked += (s, e) =>
            {
                // The pop is not awaited.
                Navigation.PopModalAsync();
            };

            _header.Children.Add(closeButton);

            if (_actionButton != null)
            {
                if (_marginRight > 0)
                {
                    _actionButton.Margin = new Thickness(0, 0, _marginRight, 0);
                }
                _header.Children.Add(_actionButton, 2, 0);
            }

            TitleLabel = new Label
            {
                Text = PopupTitle,
                TextColor = HeaderForeground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            _header.Children.Add(TitleLabel, 1, 0);

            return _header;
        }

        public virtual Task AnimateInAsync() => Task.FromResult<object>(null);
    }
}
