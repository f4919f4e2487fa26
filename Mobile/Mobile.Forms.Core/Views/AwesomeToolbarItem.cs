/*
 * Shows one icon as a toolbar image: the icon's glyph in the regular Awesome font, set once at
 * construction and not updated later.
 */
using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views
{
    /// <summary>
    /// A toolbar item showing an icon.
    /// </summary>
    public class AwesomeToolbarItem : ToolbarItem
    {
        public AwesomeToolbarItem(AwesomeCharV5 icon)
        {
            Icon = icon;
            IconImageSource = new FontImageSource { Glyph = Awesome.Glyph(icon), FontFamily = Awesome.Family(AwesomeStyle.Regular) };
        }

        /// <summary>
        /// Hides the base member of that name and is read-only, so it only records the icon the
        /// item was built with.
        /// </summary>
        public new AwesomeCharV5 Icon { get; }
    }
}
