/*
 * A vertical stack of a CircleButton above a caption label, both bound to this control's
 * properties, with one tap recognizer on the stack that raises Clicked. The circle is
 * input-transparent, so it does not take the tap itself, leaving it to the stack's recognizer,
 * whether the circle or the caption is tapped. The circle's icon, fill, icon shift and size all
 * follow the control's Icon, CircleColor, Offset and Radius through bindings.
 */
using System;
using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views.UserControls
{
    /// <summary>
    /// A white icon in a coloured circle, with a caption under it.
    /// </summary>
    public class SmallActionButton : StackLayout
    {
        /// <summary>
        /// Created without a target property, so Icon only stores the value that the circle reads
        /// through its binding.
        /// </summary>
        public static readonly BindableProperty IconProperty = Awesome.IconProperty<SmallActionButton>();
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SmallActionButton));
        public static readonly BindableProperty CircleColorProperty = BindableProperty.Create(nameof(CircleColor), typeof(Color), typeof(SmallActionButton), Color.Default);
        public static readonly BindableProperty OffsetProperty = BindableProperty.Create(nameof(Offset), typeof(int), typeof(SmallActionButton), 0);
        /// <summary>
        /// Default 50, used below for both the width and the height of the circle.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(int), typeof(SmallActionButton), 50);

        public event EventHandler Clicked;

        public SmallActionButton()
        {
            // White glyph on the CircleColor fill, the circle centred in the stack.
            var circle = new CircleButton { ButtonColor = Color.White, HorizontalOptions = LayoutOptions.Center, InputTransparent = true };
            circle.SetBinding(CircleButton.IconProperty, new Binding(nameof(Icon), source: this));
            // Binds the circle's BackgroundColor, the frame fill that LocalShapeView draws, rather
            // than its Color property.
            circle.SetBinding(BackgroundColorProperty, new Binding(nameof(CircleColor), source: this));
            circle.SetBinding(CircleButton.OffsetProperty, new Binding(nameof(Offset), source: this));
            // Radius feeds both WidthRequest and HeightRequest, so the circle is square and its
            // corner radius is half of Radius: the default 50 gives a 50-unit circle with corner
            // radius 25.
            circle.SetBinding(WidthRequestProperty, new Binding(nameof(Radius), source: this));
            circle.SetBinding(HeightRequestProperty, new Binding(nameof(Radius), source: this));
            var caption = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 12 };
            caption.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Children.Add(circle);
            Children.Add(caption);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Clicked?.Invoke(this, e);
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the children and bindings exist before Icon
        /// and Text are set.
        /// </summary>
        public SmallActionButton(AwesomeCharV5 icon, string text) : this()
        {
            Icon = icon;
            Text = text;
        }

        public AwesomeCharV5 Icon
        {
            get => (AwesomeCharV5)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// The caption; callers also use it to tell the buttons apart.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color CircleColor
        {
            get => (Color)GetValue(CircleColorProperty);
            set => SetValue(CircleColorProperty, value);
        }

        public int Offset
        {
            get => (int)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        /// <summary>
        /// The circle's size.
        /// </summary>
        public int Radius
        {
            get => (int)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }
    }
}
