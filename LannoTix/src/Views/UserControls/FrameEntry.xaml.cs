/*
 * Wraps an entry, and optionally an icon, in a Grid with four two-way bindable properties: Text,
 * Placeholder, Keyboard and PlaceholderIcon. Each setter returns early when the value is
 * unchanged; otherwise it stores the value and raises a change notification. The override of
 * OnPropertyChanged watches PlaceholderIcon to show or hide FrameIcon and to shift padding between
 * the icon and FrameText.
 */
using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrameEntry : Grid
    {
        /// <summary>
        /// All four properties default to two-way binding, so edits made inside the control can
        /// flow back to a bound source.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: nameof(Text), returnType: typeof(string), declaringType: typeof(FrameEntry), defaultValue: default, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(propertyName: nameof(Placeholder), returnType: typeof(string), declaringType: typeof(FrameEntry), defaultValue: default, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(propertyName: nameof(Keyboard), returnType: typeof(Keyboard), declaringType: typeof(FrameEntry), defaultValue: Keyboard.Default, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(propertyName: nameof(PlaceholderIcon), returnType: typeof(AwesomeCharV5), declaringType: typeof(FrameEntry), defaultValue: default(AwesomeCharV5), defaultBindingMode: BindingMode.TwoWay);

        public FrameEntry()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Icon layout is set here rather than in the setter, so it also runs when the value
        /// arrives through SetValue or a binding.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(PlaceholderIcon))
            {
                // The enum default means no icon. FrameIcon is hidden and FrameText takes 10 units
                // of horizontal padding on both sides.
                if (PlaceholderIcon == default(AwesomeCharV5))
                {
                    FrameIcon.IsVisible = false;
                    FrameText.Padding = new Thickness(10, 0);
                }
                else
                {
                    FrameIcon.IsVisible = true;
                    FrameIcon.Icon = PlaceholderIcon;
                    // With an icon shown, the 10-unit left margin moves to the icon and FrameText
                    // keeps only a 10-unit right margin, so the outer edges keep the same spacing.
                    FrameIcon.Padding = new Thickness(10, 0, 0, 0);
                    FrameText.Padding = new Thickness(0, 0, 10, 0);
                }
            }

            base.OnPropertyChanged(propertyName);
        }

        public string Text
        {
            // Formatting through "{0}" turns a null stored value into an empty string, so this
            // getter never returns null.
            get { return string.Format("{0}", GetValue(TextProperty)); }
            set
            {
                if (string.Equals(Text, value))
                    return;

                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Placeholder
        {
            get { return string.Format("{0}", GetValue(PlaceholderProperty)); }
            set
            {
                if (string.Equals(Placeholder, value))
                    return;

                SetValue(PlaceholderProperty, value);
                OnPropertyChanged(nameof(Placeholder));
            }
        }

        public Keyboard Keyboard
        {
            get { return GetValue(KeyboardProperty) as Keyboard; }
            set
            {
                if (Equals(Keyboard, value))
                    return;

                SetValue(KeyboardProperty, value);
                OnPropertyChanged(nameof(Keyboard));
            }
        }

        public AwesomeCharV5 PlaceholderIcon
        {
            // The nullable cast yields null for any value that is not an AwesomeCharV5, and that
            // null becomes the enum default.
            get { return (GetValue(PlaceholderIconProperty) as AwesomeCharV5?).GetValueOrDefault(); }
            set
            {
                if (PlaceholderIcon == value)
                    return;

                SetValue(PlaceholderIconProperty, value);
                OnPropertyChanged(nameof(PlaceholderIcon));
            }
        }

        public Entry Entry => InnerEntry;
    }
}
