using Xamarin.Forms;

namespace Mobile.Forms.Core.Views.CustomRenderers
{
    public enum ButtonPosition
    {
        Left,
        Middle,
        Right
    }

    /// <summary>
    /// One button of a row of tab buttons; the row's clipping frame rounds the outer corners.
    /// </summary>
    public class RoundedButton : Button
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(ButtonPosition), typeof(RoundedButton), ButtonPosition.Left);

        /// <summary>
        /// Its place in the row, for a platform renderer that rounds that side itself.
        /// </summary>
        public ButtonPosition Position
        {
            get => (ButtonPosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }
}
