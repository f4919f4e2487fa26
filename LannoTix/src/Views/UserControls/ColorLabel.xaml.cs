/*
 * Exposes text, text colour, font attributes and a nullable colour as bindable properties on a
 * grid, and copies each new value onto the child elements ContentLabel and ColorBox that
 * InitializeComponent creates. Every change, whether from a binding calling SetValue or from the
 * property setters, reaches the OnPropertyChanged override, which picks the matching child by
 * property name. The constructor runs InitializeComponent first so those children exist before any
 * value is forwarded.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorLabel : Grid
    {
        /// <summary>
        /// All four properties default to two-way binding, so a value set on the control can flow
        /// back to a bound source.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text),
                typeof(string),
                typeof(ColorLabel),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color),
                typeof(Color?),
                typeof(ColorLabel),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes),
                typeof(FontAttributes),
                typeof(ColorLabel),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor),
                typeof(Color),
                typeof(ColorLabel),
                defaultBindingMode: BindingMode.TwoWay);

        public ColorLabel()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only these four names are forwarded, and any other property change stops at the base
            // Grid handling. Color goes through SetColor because its nullable value must be
            // unwrapped first.
            switch (propertyName)
            {
                case nameof(Text):
                    ContentLabel.Text = Text;
                    break;
                case nameof(TextColor):
                    ContentLabel.TextColor = TextColor;
                    break;
                case nameof(FontAttributes):
                    ContentLabel.FontAttributes = FontAttributes;
                    break;
                case nameof(Color):
                    SetColor();
                    break;
            }
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set
            {
                // Ordinal comparison means a value that differs only in case still counts as a
                // change and is stored.
                if (string.Equals(Text, value, StringComparison.Ordinal)) return;
                
                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        public Color? Color
        {
            get => (Color?) GetValue(ColorProperty);
            set
            {
                if (Nullable.Equals(Color, value)) return;
                
                SetValue(ColorProperty, value);
                OnPropertyChanged(nameof(Color));
            }
        }

        public FontAttributes FontAttributes
        {
            get => (FontAttributes) GetValue(FontAttributesProperty);
            set
            {
                if (Equals(FontAttributes, value)) return;
                
                SetValue(FontAttributesProperty, value);
                OnPropertyChanged(nameof(FontAttributes));
            }
        }

        public Color TextColor
        {
            get => (Color) GetValue(TextColorProperty);
            set
            {
                if (Equals(TextColor, value)) return;
                
                SetValue(TextColorProperty, value);
                OnPropertyChanged(nameof(TextColor));
            }
        }

        private void SetColor()
        {
            // A null Color becomes the default Color value, so the box's previous background does
            // not stay in place.
            ColorBox.BackgroundColor = Color.GetValueOrDefault();
        }
    }
}
