using Mobile.Core.Views.AwesomeV5;

namespace Mobile.Forms.Core.Views.MarkupExtensions
{
    /// <summary>
    /// Icons the XAML takes through x:Static.
    /// </summary>
    public static class AwesomeV5
    {
        public static readonly AwesomeCharV5 chevron_right = AwesomeCharV5.ChevronRight;
    }
}
