/*
 * Shows a time with placeholder text and an optional leading icon, all exposed as bindable
 * properties. Time binds two-way by default, while the placeholder and icon bind one-way. Any
 * change to the icon, through the setter or a binding, reaches the OnPropertyChanged override,
 * which shows or hides the icon element and moves the horizontal padding between icon and text.
 */
using System;
using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrameTimePicker : Grid
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(FrameTimePicker), null, BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FrameTimePicker), null, BindingMode.OneWay);
        public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(nameof(PlaceholderIcon), typeof(AwesomeCharV5), typeof(FrameTimePicker), new AwesomeCharV5(), BindingMode.OneWay);

        public FrameTimePicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings write through SetValue and skip the CLR setters, so the icon layout is handled
        /// here, where SetValue reports each changed property by name.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(PlaceholderIcon))
            {
                // Without an icon, the text gets 10 units on each side; with one, the icon takes
                // the left 10 and the text the right 10.
                if (PlaceholderIcon == default)
                {
                    FrameIcon.IsVisible = false;
                    FrameText.Padding = new Thickness(10, 0);
                }
                else
                {
                    FrameIcon.IsVisible = true;
                    FrameIcon.Icon = PlaceholderIcon;
                    FrameIcon.Padding = new Thickness(10, 0, 0, 0);
                    FrameText.Padding = new Thickness(0, 0, 10, 0);
                }
            }

            base.OnPropertyChanged(propertyName);
        }

        public TimeSpan Time
        {
            get => (TimeSpan) GetValue(TimeProperty);
            set
            {
                if (Equals(Time, value)) return;
                SetValue(TimeProperty, value);
                OnPropertyChanged();
            }
        }

        public string Placeholder
        {
            // Interpolation turns a null stored value into an empty string.
            get => $"{GetValue(PlaceholderProperty)}";
            set
            {
                if (string.Equals(Placeholder, value, StringComparison.Ordinal)) return;
                SetValue(PlaceholderProperty, value);
                OnPropertyChanged();
            }
        }

        public AwesomeCharV5 PlaceholderIcon
        {
            // A missing or non-AwesomeCharV5 stored value reads as default, which
            // OnPropertyChanged treats as no icon.
            get => (GetValue(PlaceholderIconProperty) as AwesomeCharV5?).GetValueOrDefault();
            set
            {
                if (PlaceholderIcon == value) return;
                SetValue(PlaceholderIconProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
