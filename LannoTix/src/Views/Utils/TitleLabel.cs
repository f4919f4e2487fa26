/*
 * Label preset with the platform title style and the theme title color. It also has a bindable
 * Title property whose changes are copied into Text, so the title can be data-bound.
 */
using System;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using LannoTix.Views.UserControls;

namespace LannoTix.Views.Utils
{
    public class TitleLabel : Label
    {
        /// <summary>
        /// Runs only when Title actually changes, so the Text shown follows the latest Title.
        /// </summary>
        private static void OnTitleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((TitleLabel)bindable).Text = (string)newvalue;
        }

        public TitleLabel()
        {
            Style = Device.Styles.TitleStyle;
            TextColor = Theme.TitleColor;
            // Fixes the size at 24 except on UWP and the "Windows" platform, where the style's
            // size is kept.
            if (Device.RuntimePlatform != Device.UWP && Device.RuntimePlatform != "Windows")
            {
                FontSize = 24;
            }
        }

        /// <summary>
        /// Sets Text directly, so Title keeps its empty default until it is assigned.
        /// </summary>
        public TitleLabel(string title) : this()
        {
            Text = title;
        }

        public static readonly BindableProperty TitleProperty =
                   BindableProperty.Create(
                       propertyName: "Title",
                       returnType: typeof(string),
                       declaringType: typeof(TitleLabel),
                       defaultValue:string.Empty,
                       defaultBindingMode: BindingMode.OneWay,
                       propertyChanged: OnTitleChanged);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set
            {
                // An ordinal match skips the update. Otherwise SetValue triggers OnTitleChanged,
                // which updates Text.
                if (string.Equals(Title, value, StringComparison.Ordinal)) return;
                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }
    }
}
