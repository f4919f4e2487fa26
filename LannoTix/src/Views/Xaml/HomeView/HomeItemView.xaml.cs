/*
 * Renders a home tile from bindable properties: each direct child gets the tile as its binding
 * context, so bindings inside it resolve against Text, TextColor, Icon, Icon2 and FontSize2.
 * Callbacks handle the rest: hiding the overlay icon when it is None, passing AwesomeStyle to the
 * main icon, and the badge. Count and IsNew both call SetBadge, so the badge is always computed
 * from the current pair. Taps on the tile are forwarded through Tapped.
 */
using System;
using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.HomeView
{
    /// <summary>
    /// A home tile: a large icon (optionally overlaid by a second one) above its text, with a
    /// count badge when Count is positive, or a "Nouveau!" badge when IsNew.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeItemView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(HomeItemView));

        /// <summary>
        /// Text is white unless set otherwise.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(HomeItemView), Color.White);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV5), typeof(HomeItemView), AwesomeCharV5.None);

        /// <summary>
        /// The overlay icon label is hidden whenever Icon2 is set to None.
        /// </summary>
        public static readonly BindableProperty Icon2Property =
            BindableProperty.Create(nameof(Icon2), typeof(AwesomeCharV5), typeof(HomeItemView), AwesomeCharV5.None,
                propertyChanged: (b, o, n) => ((HomeItemView)b).Icon2Label.IsVisible = (AwesomeCharV5)n != AwesomeCharV5.None);

        /// <summary>
        /// Size used for the overlay icon, 20 unless set.
        /// </summary>
        public static readonly BindableProperty FontSize2Property =
            BindableProperty.Create(nameof(FontSize2), typeof(double), typeof(HomeItemView), 20d);

        public static readonly BindableProperty AwesomeStyleProperty =
            BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyle), typeof(HomeItemView),
                propertyChanged: (b, o, n) => ((HomeItemView)b).IconLabel.AwesomeStyle = (AwesomeStyle)n);

        /// <summary>
        /// Count and IsNew share SetBadge, so changing either one re-evaluates both.
        /// </summary>
        public static readonly BindableProperty CountProperty =
            BindableProperty.Create(nameof(Count), typeof(int), typeof(HomeItemView), 0,
                propertyChanged: (b, o, n) => ((HomeItemView)b).SetBadge());

        public static readonly BindableProperty IsNewProperty =
            BindableProperty.Create(nameof(IsNew), typeof(bool), typeof(HomeItemView), false,
                propertyChanged: (b, o, n) => ((HomeItemView)b).SetBadge());

        public event EventHandler Tapped;

        public HomeItemView()
        {
            InitializeComponent();
            // Only the direct children get the tile as context; elements nested inside them
            // inherit it from those children.
            foreach (var child in Children)
            {
                child.BindingContext = this;
            }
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

        public AwesomeCharV5 Icon
        {
            get => (AwesomeCharV5)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public AwesomeCharV5 Icon2
        {
            get => (AwesomeCharV5)GetValue(Icon2Property);
            set => SetValue(Icon2Property, value);
        }

        public double FontSize2
        {
            get => (double)GetValue(FontSize2Property);
            set => SetValue(FontSize2Property, value);
        }

        public AwesomeStyle AwesomeStyle
        {
            get => (AwesomeStyle)GetValue(AwesomeStyleProperty);
            set => SetValue(AwesomeStyleProperty, value);
        }

        public int Count
        {
            get => (int)GetValue(CountProperty);
            set => SetValue(CountProperty, value);
        }

        public bool IsNew
        {
            get => (bool)GetValue(IsNewProperty);
            set => SetValue(IsNewProperty, value);
        }

        private void SetBadge()
        {
            // Count wins over IsNew: Count 3 shows "3"; Count 0 with IsNew shows "Nouveau!"; Count
            // 0 without IsNew gives null, and a negative count is treated like 0.
            BadgeLabel.Text = Count > 0 ? Count.ToString() : IsNew ? "Nouveau!" : null;
            // The badge frame is shown only when there is a text to show.
            BadgeFrame.IsVisible = BadgeLabel.Text != null;
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The gesture's event arguments are passed on with the tile as sender.
            Tapped?.Invoke(this, e);
        }
    }
}
