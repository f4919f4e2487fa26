/*
 * Builds a centered horizontal row made of an icon button and a text button, both in the theme
 * link color and both bound to the same command, so tapping either one runs it. The two color
 * setters restyle both parts together so they stay matched.
 */
using System.Windows.Input;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace LannoTix.Views.Utils
{

    public class AwesomButtonText : StackLayout
    {
        /// <summary>
        /// Chains to the three-argument constructor first so that _iconButton exists before its
        /// style is set.
        /// </summary>
        public AwesomButtonText(string title, AwesomeCharV5 awesomeCharV5, AwesomeStyle style, ICommand command)
         :this(title,awesomeCharV5, command)
        {
            _iconButton.AwesomeStyle = style;
        }
        public AwesomButtonText(string title, AwesomeCharV5 awesomeCharV5, ICommand command)
        {
            _iconButton = new AwesomeButtonV5
            {
                Icon= awesomeCharV5,
                Command = command,
                FontSize = 16,
                TextColor = Theme.LinkColor,
                BackgroundColor = Color.Transparent,
                FontAttributes= FontAttributes.Bold
            };
            // On Android the icon button gets a fixed 40-unit width; other platforms size it to
            // its content.
            if (Device.RuntimePlatform == Device.Android)
            {
                _iconButton.WidthRequest = 40;
            }
            // Padding 0 and StartAndExpand keep the text right next to the icon and let it take
            // the remaining width.
            _button = new Xamarin.Forms.Button
            {
                Text = title,
                FontSize = 20,
                TextColor = Theme.LinkColor,
                Command = command,
                BackgroundColor = Color.Transparent,
                Padding = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            Orientation = StackOrientation.Horizontal;
            Children.Add(_iconButton);
            Children.Add(_button);
            
            HorizontalOptions = LayoutOptions.Center;
        }

        private readonly AwesomeButtonV5 _iconButton;


        private readonly Xamarin.Forms.Button _button;

        public void SetTextColor(Color color)
        {
            _iconButton.TextColor = color;
            _button.TextColor = color;
        }

        /// <summary>
        /// The container and both buttons are all painted, so no gap around the buttons shows the
        /// old color.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            _iconButton.BackgroundColor = color;
            _button.BackgroundColor = color;
        }
    }
}
