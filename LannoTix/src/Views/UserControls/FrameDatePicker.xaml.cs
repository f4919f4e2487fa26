/*
 * A Grid-based date picker exposing a two-way Date plus a one-way Placeholder text and
 * PlaceholderIcon as bindable properties. Each property setter skips equal values, stores the new
 * value and then raises a change notification by name. The OnPropertyChanged override reacts only
 * to PlaceholderIcon, showing or hiding FrameIcon and moving the padding between it and FrameText
 * before passing the notification on to the base class.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;

namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrameDatePicker : Grid
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create (
            propertyName: "Date", 
            returnType: typeof(DateTime), 
            declaringType: typeof(FrameDatePicker),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create (
            propertyName: "Placeholder", 
            returnType: typeof(string), 
            declaringType: typeof(FrameDatePicker),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderIconProperty =
            BindableProperty.Create(
                propertyName: "PlaceholderIcon",
                returnType: typeof(AwesomeCharV5),
                declaringType: typeof(FrameDatePicker),
                defaultValue: default(AwesomeCharV5),
                defaultBindingMode: BindingMode.OneWay);

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set 
            {
                // The equality check avoids a redundant store and change notification when the
                // same date is assigned again.
                if (this.Date == value)
                    return;

                SetValue (DateProperty, value);
                OnPropertyChanged (nameof(Date));
            }
        }

        public string Placeholder
        {
            // String interpolation turns an unset (null) value into an empty string, so this
            // getter never returns null.
            get { return $"{GetValue(PlaceholderProperty)}"; }
            set 
            {
                if (this.Placeholder == value)
                    return;

                SetValue(PlaceholderProperty, value);
                OnPropertyChanged(nameof(Placeholder));
            }
        }

        public AwesomeCharV5 PlaceholderIcon
        {
            // A stored value that is not an AwesomeCharV5 falls back to the default, which the
            // layout logic treats as "no icon".
            get { return (AwesomeCharV5)(GetValue(PlaceholderIconProperty) as AwesomeCharV5? ?? default(AwesomeCharV5)); }
            set
            {
                if (this.PlaceholderIcon == value)
                    return;

                SetValue(PlaceholderIconProperty, value);
                OnPropertyChanged(nameof(PlaceholderIcon));
            }
        }

        public FrameDatePicker()
        {
            // Builds the XAML elements, including FrameIcon and FrameText, which the
            // property-change handler below relies on.
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(PlaceholderIcon))
            {
                // With no icon, the text gets 10 units on both sides; with an icon, the icon takes
                // the left 10 and the text the right 10, so the outer spacing stays 10 either way.
                if (PlaceholderIcon == default(AwesomeCharV5))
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

            // Always forwarded so PropertyChanged still reaches listeners for every property, not
            // just PlaceholderIcon.
            base.OnPropertyChanged(propertyName);
        }
    }
}
