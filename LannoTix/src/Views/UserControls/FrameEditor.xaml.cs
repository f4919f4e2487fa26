/*
 * A Grid-based input control that exposes text, placeholder, keyboard and a leading icon as
 * bindable properties on top of elements defined in its XAML. Each setter writes its
 * BindableProperty and raises a change notification. The OnPropertyChanged override reacts to icon
 * changes by showing or hiding the icon and moving padding between icon and text.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrameEditor : Grid
    {
        /// <summary>
        /// Only Text binds two-way by default, so edits can flow back to a source; the other
        /// properties are one-way.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(FrameEditor), default(string), BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FrameEditor), default(string), BindingMode.OneWay);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(FrameEditor), Keyboard.Default, BindingMode.OneWay);
        /// <summary>
        /// Because the default is None, the icon branch in OnPropertyChanged never runs until a
        /// different icon is set, so the XAML decides the initial layout.
        /// </summary>
        public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(nameof(PlaceholderIcon), typeof(Mobile.Core.Views.AwesomeV5.AwesomeCharV5), typeof(FrameEditor), Mobile.Core.Views.AwesomeV5.AwesomeCharV5.None, BindingMode.OneWay);

        public FrameEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs for every property change, but only PlaceholderIcon changes adjust layout.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(PlaceholderIcon))
            {
                if (PlaceholderIcon == Mobile.Core.Views.AwesomeV5.AwesomeCharV5.None)
                {
                    FrameIcon.IsVisible = false;
                    // With no icon, the text gets 10 units on both sides.
                    this.FrameText.Padding = new Thickness(10, 0);
                }
                else
                {
                    FrameIcon.IsVisible = true;
                    FrameIcon.Icon = PlaceholderIcon;
                    // The icon takes the left 10 and the text keeps the right 10, so the outer
                    // spacing matches the no-icon case.
                    this.FrameIcon.Padding = new Thickness(10, 0, 0, 0);
                    this.FrameText.Padding = new Thickness(0, 0, 10, 0);
                }
            }
            base.OnPropertyChanged(propertyName);
        }

        public string Text
        {
            // Interpolation turns a null value into an empty string, so this getter never returns
            // null.
            get => $"{ GetValue(TextProperty)}";
            set
            {
                if (string.Equals(Text, value, StringComparison.Ordinal)) return;
                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Placeholder
        {
            get => $"{ GetValue(PlaceholderProperty)}";
            set
            {
                if (string.Equals(Placeholder, value, StringComparison.Ordinal)) return;
                SetValue(PlaceholderProperty, value);
                OnPropertyChanged(nameof(Placeholder));
            }
        }
        public Keyboard Keyboard
        {
            get => GetValue(KeyboardProperty) as Keyboard;
            set
            {
                if (object.Equals(Keyboard, value)) return;
                SetValue(KeyboardProperty, value);
                OnPropertyChanged(nameof(Keyboard));
            }
        }
        public Mobile.Core.Views.AwesomeV5.AwesomeCharV5 PlaceholderIcon
        {
            // Falls back to the enum's zero value if the stored value is not an AwesomeCharV5.
            get => (GetValue(PlaceholderIconProperty) as Mobile.Core.Views.AwesomeV5.AwesomeCharV5?).GetValueOrDefault();
            set
            {
                if (PlaceholderIcon == value) return;
                SetValue(PlaceholderIconProperty, value);
                OnPropertyChanged(nameof(PlaceholderIcon));
            }
        }

        public Editor Editor => this.InnerEditor;
    }
}
