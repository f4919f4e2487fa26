/*
 * Menu entry laid out as a two-column grid. An icon label sits in an auto-width column and a
 * transparent white text button fills the rest. Only the button receives taps or runs the command.
 * The parameterless constructor builds a hamburger-icon entry with no text or command and forwards
 * its button clicks through the Clicked event.
 */
using System.Windows.Input;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace LannoTix.Views.Utils
{

    public class MenuLink : Grid
    {
        public MenuLink() : this(string.Empty, AwesomeCharV5.FaBars, null)
        {
            // Only this constructor subscribes to the button's click, so Clicked is raised only
            // for instances built without arguments.
            _button.Clicked += MenuButtonOnClicked;
        }

        public MenuLink(string text, AwesomeCharV5 icon, ICommand command)
        {

            _iconButton = new AwesomeLabelV5
            {
                Icon = icon,
                TextColor = Color.White,
                FontSize = 20,
                BackgroundColor = Color.Transparent,
                FontAttributes= FontAttributes.Bold
            };
            // On Android the icon gets a fixed 40-unit width; other platforms size it to its
            // glyph.
            if (Device.RuntimePlatform == Device.Android)
            {
                _iconButton.WidthRequest = 40;
            }
            _button = new Xamarin.Forms.Button
            {
                Text = text,
                TextColor = Color.White,
                FontSize = Device.OnPlatform(24, 20, 20),
                Command = command,
                BackgroundColor = Color.Transparent,
                BorderWidth = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };

            // The icon column is as wide as the icon, and the text column takes the remaining
            // width.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Children.Add(_iconButton, 0, 0);
            Children.Add(_button, 1, 0);
        }

        private readonly AwesomeLabelV5 _iconButton;


        private readonly Xamarin.Forms.Button _button;

        public string Text
        {
            get { return _text; }
            set
            {
                // An ordinal match skips the update. Otherwise the new text is stored, change is
                // announced and the text is copied onto the button.
                if (string.Equals(_text, value, System.StringComparison.Ordinal)) return;
                _text = value;
                OnPropertyChanged(nameof(Text));
                _button.Text = value;
            }
        }

        public string Icon
        {
            get { return _icon; }
            set
            {
                if (string.Equals(_icon, value, System.StringComparison.Ordinal)) return;
                _icon = value;
                OnPropertyChanged(nameof(Icon));
                // Whatever string is assigned replaces the glyph shown by the icon label.
                _iconButton.Text = value.ToString();
            }
        }

        public event System.EventHandler Clicked;

        private void MenuButtonOnClicked(object sender, System.EventArgs eventArgs)
        {
            Clicked?.Invoke(sender, eventArgs);
        }
	    private string _text;
	    private string _icon;

	}
}
