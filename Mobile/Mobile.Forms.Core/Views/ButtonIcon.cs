/*
 * A view whose content is one label made of two spans, an Awesome icon span and a title span, plus
 * a tap recognizer that raises Tapped. Icon and AwesomeStyle are created without target
 * properties, so here they only store values; the icon span follows them through BindIcon and
 * turns them into glyph and font itself. IconSize and Title reach the spans only through bindings
 * whose source is this view.
 */
using System;
using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views
{
    /// <summary>
    /// A tappable icon followed by a title.
    /// </summary>
    public class ButtonIcon : ContentView
    {
        public static readonly BindableProperty IconProperty = Awesome.IconProperty<ButtonIcon>();
        public static readonly BindableProperty AwesomeStyleProperty = Awesome.StyleProperty<ButtonIcon>();
        /// <summary>
        /// The default of -1 is passed on unchanged to the icon span's FontSize through the binding
        /// below.
        /// </summary>
        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(ButtonIcon), -1d);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ButtonIcon));

        public event EventHandler Tapped;

        public ButtonIcon()
        {
            var icon = new AwesomeSpanV5();
            icon.BindIcon(AwesomeSpanV5.IconProperty, AwesomeSpanV5.AwesomeStyleProperty, this);
            icon.SetBinding(Span.FontSizeProperty, new Binding(nameof(IconSize), source: this));
            var title = new Span();
            title.SetBinding(Span.TextProperty, new Binding(nameof(Title), source: this));
            // Both spans sit in one FormattedString of a single label, icon first and title after
            // it, vertically centred.
            Content = new Label { VerticalTextAlignment = TextAlignment.Center, FormattedText = new FormattedString { Spans = { icon, title } } };

            var tap = new TapGestureRecognizer();
            // Re-raised with this view as sender, so subscribers get the ButtonIcon rather than
            // the gesture recognizer.
            tap.Tapped += (s, e) => Tapped?.Invoke(this, e);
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

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
