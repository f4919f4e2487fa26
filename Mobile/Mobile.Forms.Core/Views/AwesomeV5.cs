using Mobile.Core.Views.AwesomeV5;

namespace Mobile.Forms.Core.Views
{
    /// <summary>
    /// Icons the XAML takes through x:Static.
    /// </summary>
    public static class AwesomeV5
    {
        public static readonly AwesomeCharV5 CircleXmark = AwesomeCharV5.TimesCircle;
        public static readonly AwesomeCharV5 Play = AwesomeCharV5.Play;
        public static readonly AwesomeCharV5 Stop = AwesomeCharV5.CircleStop;
    }
}
