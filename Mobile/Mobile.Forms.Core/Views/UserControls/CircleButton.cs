/*
 * A circular LocalShapeView holding a centred Awesome label, with a tap recognizer that raises
 * Clicked. The label's icon, font style, text colour and horizontal shift are bound to this
 * control's Icon, AwesomeStyle, ButtonColor and Offset, so Icon and AwesomeStyle here only store
 * values and the label turns them into glyph and font. The fill comes from the frame's
 * BackgroundColor, inherited from LocalShapeView.
 */
using System;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views.CustomRenderers;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views.UserControls
{
    /// <summary>
    /// A round button (filled with BackgroundColor) showing an icon in ButtonColor.
    /// </summary>
    public class CircleButton : LocalShapeView
    {
        public static readonly BindableProperty IconProperty = Awesome.IconProperty<CircleButton>();
        public static readonly BindableProperty AwesomeStyleProperty = Awesome.StyleProperty<CircleButton>();
        public static readonly BindableProperty ButtonColorProperty = BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(CircleButton), Color.Default);
        public static readonly BindableProperty OffsetProperty = BindableProperty.Create(nameof(Offset), typeof(int), typeof(CircleButton), 0);

        public event EventHandler Clicked;

        public CircleButton()
        {
            // As a circle, the corner radius becomes half the smaller side once laid out; a size
            // that is not square gives a capsule.
            ShapeType = ShapeType.Circle;
            // Padding of 8 keeps the glyph away from the rounded edge.
            Padding = 8;
            var label = new AwesomeLabelV5 { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            label.BindIcon(AwesomeLabelV5.IconProperty, AwesomeLabelV5.AwesomeStyleProperty, this);
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(ButtonColor), source: this));
            // TranslationX moves the label after layout, so neither the circle's size nor the
            // label's centred place changes.
            label.SetBinding(TranslationXProperty, new Binding(nameof(Offset), source: this));
            Content = label;

            var tap = new TapGestureRecognizer();
            // Re-raised with the button as sender, not the gesture recognizer.
            tap.Tapped += (s, e) => Clicked?.Invoke(this, e);
            GestureRecognizers.Add(tap);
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

        public Color ButtonColor
        {
            get => (Color)GetValue(ButtonColorProperty);
            set => SetValue(ButtonColorProperty, value);
        }

        /// <summary>
        /// Horizontal shift of the icon, to centre glyphs that are not.
        /// </summary>
        public int Offset
        {
            get => (int)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }
}
