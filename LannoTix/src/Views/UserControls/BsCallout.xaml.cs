/*
 * Draws a callout whose bar and title share one colour chosen from MessageType, while Title and
 * Text reach their labels through bindings to the control itself and BsContent is copied into a
 * content holder. Each change of MessageType recomputes the colour through SetColor, and the
 * constructor runs it once so the default value is also coloured.
 */
using Mobile.Core.Models.Api;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    /// <summary>
    /// Bootstrap-like callout: a bar and a title in the colour of the message type, then a text
    /// and/or any content.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BsCallout
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(BsCallout));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(BsCallout));

        /// <summary>
        /// The change callback puts the new view straight into ContentHolder, so setting BsContent
        /// to null empties the holder.
        /// </summary>
        public static readonly BindableProperty BsContentProperty =
            BindableProperty.Create(nameof(BsContent), typeof(View), typeof(BsCallout),
                propertyChanged: (b, o, n) => ((BsCallout)b).ContentHolder.Content = (View)n);

        public static readonly BindableProperty MessageTypeProperty =
            BindableProperty.Create(nameof(MessageType), typeof(MessageType), typeof(BsCallout), MessageType.None,
                propertyChanged: (b, o, n) => ((BsCallout)b).SetColor());

        public BsCallout()
        {
            InitializeComponent();
            // Only these two labels resolve bindings against the control, so the control's own
            // BindingContext stays inherited from its parent.
            TitleLabel.BindingContext = TextLabel.BindingContext = this;
            // Property-changed callbacks do not run for a default value, so without this call a
            // callout left at MessageType.None would get no colour.
            SetColor();
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public View BsContent
        {
            get => (View)GetValue(BsContentProperty);
            set => SetValue(BsContentProperty, value);
        }

        public MessageType MessageType
        {
            get => (MessageType)GetValue(MessageTypeProperty);
            set => SetValue(MessageTypeProperty, value);
        }

        private void SetColor()
        {
            // Several message types may share a value, so they are compared rather than switched on.
            var type = MessageType;
            // Checked in order, for example Warn gives Orange500 and Information gives Blue500,
            // while None or any type not listed falls through to Grey500.
            var color = type == MessageType.Danger || type == MessageType.Error ? MaterialColorEnum.Red600
                : type == MessageType.Warning || type == MessageType.Warn ? MaterialColorEnum.Orange500
                : type == MessageType.Success ? MaterialColorEnum.Green500
                : type == MessageType.Info || type == MessageType.Information ? MaterialColorEnum.Blue500
                : MaterialColorEnum.Grey500;
            // The material colour is converted once and written to both the bar and the title.
            Bar.Color = TitleLabel.TextColor = color.EnumToColor();
        }
    }
}
