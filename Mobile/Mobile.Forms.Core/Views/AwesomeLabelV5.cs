using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views
{
    /// <summary>
    /// An icon label: Icon puts its glyph in Text, AwesomeStyle picks the font (also for a Text set directly).
    /// </summary>
    public class AwesomeLabelV5 : Label
    {
        public static readonly BindableProperty IconProperty = Awesome.IconProperty<AwesomeLabelV5>(TextProperty);
        public static readonly BindableProperty AwesomeStyleProperty = Awesome.StyleProperty<AwesomeLabelV5>(FontFamilyProperty);

        public AwesomeLabelV5()
        {
            FontFamily = Awesome.Family(AwesomeStyle.Regular);
        }

        public AwesomeCharV5 Icon
        {
            get => (AwesomeCharV5)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public AwesomeStyle AwesomeStyle
        {
            get => (AwesomeStyle)GetValue(AwesomeStyleProperty);
            set => SetValue(AwesomeStyleProperty, value);
        }
    }
}
