/*
 * Wraps a check box, an optional icon, an optional colour mark and a text label in one control
 * whose IsToggled binds two-way. Property callbacks push values into the inner elements: IsToggled
 * into Box, Icon and AwesomeStyle into IconLabel, Color into ColorBox, while the text properties
 * reach TextLabel through its binding to the control. Both ways the user can toggle, through the
 * box or through the label, go through SetByUser, which stores the value before raising Toggled.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    /// <summary>
    /// A check box followed by an optional icon, colour mark and text; tapping the text toggles it
    /// too. Toggled is raised when the user toggles it, once the bound value is updated.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBoxLabel
    {
        /// <summary>
        /// Two-way, so a value set by SetByUser flows back to the bound source; the callback
        /// mirrors each new value into Box so the box and the property stay in step.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CheckBoxLabel), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CheckBoxLabel)b).Box.IsToggled = (bool)n);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBoxLabel));

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBoxLabel), Color.Default);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(CheckBoxLabel), FontAttributes.None);

        public static readonly BindableProperty LineBreakModeProperty =
            BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(CheckBoxLabel), LineBreakMode.WordWrap);

        /// <summary>
        /// The callback sets the glyph and hides IconLabel while Icon is None, so a hidden icon
        /// takes no layout space.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV5), typeof(CheckBoxLabel), AwesomeCharV5.None,
                propertyChanged: (b, o, n) =>
                {
                    var label = ((CheckBoxLabel)b).IconLabel;
                    label.Icon = (AwesomeCharV5)n;
                    label.IsVisible = (AwesomeCharV5)n != AwesomeCharV5.None;
                });

        public static readonly BindableProperty AwesomeStyleProperty =
            BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyle), typeof(CheckBoxLabel),
                propertyChanged: (b, o, n) => ((CheckBoxLabel)b).IconLabel.AwesomeStyle = (AwesomeStyle)n);

        /// <summary>
        /// The mark is shown only while Color differs from Color.Default, so setting it back to
        /// Default hides the mark again.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBoxLabel), Color.Default,
                propertyChanged: (b, o, n) =>
                {
                    var box = ((CheckBoxLabel)b).ColorBox;
                    box.Color = (Color)n;
                    box.IsVisible = (Color)n != Color.Default;
                });

        public event EventHandler<ToggledEventArgs> Toggled;

        public CheckBoxLabel()
        {
            InitializeComponent();
            // TextLabel resolves its bindings against this control's properties, while the control
            // itself keeps the BindingContext it inherits.
            TextLabel.BindingContext = this;
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set => SetValue(LineBreakModeProperty, value);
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

        /// <summary>
        /// Colour of the small mark before the text (a motive's or an asset's colour); none by default.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// Plays the tap animation of the box without toggling it.
        /// </summary>
        public Task Animate() => AnimationHelper.TapButtonAnimation(Box);

        /// <summary>
        /// IsToggled is written first, so by the time Toggled handlers run the bound source and
        /// IsToggled already hold the new value.
        /// </summary>
        private void SetByUser(bool value)
        {
            IsToggled = value;
            Toggled?.Invoke(this, new ToggledEventArgs(value));
        }

        /// <summary>
        /// The box has already changed here, so its value is taken as is rather than inverted.
        /// </summary>
        private void Box_OnToggled(object sender, ToggledEventArgs e)
        {
            SetByUser(e.Value);
        }

        private void Label_OnTapped(object sender, EventArgs e)
        {
            // A tap on the label flips the current value; the IsToggled callback then moves the
            // box to match.
            SetByUser(!IsToggled);
        }
    }
}
