using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;

[assembly: ExportFont("fa-regular-400.ttf", Alias = "FARegular")]
[assembly: ExportFont("fa-solid-900.ttf", Alias = "FASolid")]
[assembly: ExportFont("fa-light-300.ttf", Alias = "FALight")]
[assembly: ExportFont("fa-duotone-900.ttf", Alias = "FADuotone")]

namespace Mobile.Forms.Core.Views
{
    /// <summary>
    /// Glyphs and fonts of the Awesome controls.
    /// </summary>
    internal static class Awesome
    {
        /// <summary>
        /// Font aliases exported above, in the order of AwesomeStyle.
        /// </summary>
        private static readonly string[] Families = { "FARegular", "FASolid", "FALight", "FADuotone" };

        internal static string Glyph(AwesomeCharV5 icon)
        {
            return global::Mobile.Core.Views.AwesomeV5.AwesomeV5.Icons.TryGetValue(icon, out var glyph) ? glyph : null;
        }

        internal static string Family(AwesomeStyle style)
        {
            return Families[(int)style];
        }

        /// <summary>
        /// An Icon property; given a text property, setting the icon writes its glyph there.
        /// </summary>
        internal static BindableProperty IconProperty<T>(BindableProperty text = null)
        {
            return BindableProperty.Create("Icon", typeof(AwesomeCharV5), typeof(T), AwesomeCharV5.None,
                propertyChanged: text == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => b.SetValue(text, Glyph((AwesomeCharV5)n))));
        }

        /// <summary>
        /// An AwesomeStyle property; given a font family property, setting the style picks the font.
        /// </summary>
        internal static BindableProperty StyleProperty<T>(BindableProperty fontFamily = null)
        {
            return BindableProperty.Create("AwesomeStyle", typeof(AwesomeStyle), typeof(T), AwesomeStyle.Regular,
                propertyChanged: fontFamily == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => b.SetValue(fontFamily, Family((AwesomeStyle)n))));
        }

        /// <summary>
        /// Makes an inner Awesome element follow the Icon and AwesomeStyle of its container.
        /// </summary>
        internal static void BindIcon(this BindableObject inner, BindableProperty icon, BindableProperty style, object container)
        {
            inner.SetBinding(icon, new Binding("Icon", source: container));
            inner.SetBinding(style, new Binding("AwesomeStyle", source: container));
        }
    }
}
