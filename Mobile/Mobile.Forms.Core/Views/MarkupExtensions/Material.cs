/*
 * A XAML markup extension that turns its Color setting, a Material palette value, into a
 * Xamarin.Forms Color through EnumToColor, giving Color.Default for a value outside the palette.
 */
using System;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms.Xaml;

namespace Mobile.Forms.Core.Views.MarkupExtensions
{
    /// <summary>
    /// The Xamarin.Forms colour of a Material palette colour: {Material Color=Grey700}.
    /// </summary>
    public class Material : IMarkupExtension<Xamarin.Forms.Color>
    {
        public MaterialColorEnum Color { get; set; }

        public Xamarin.Forms.Color ProvideValue(IServiceProvider serviceProvider)
        {
            return Color.EnumToColor();
        }

        /// <summary>
        /// The explicit non-generic implementation forwards to the typed one, so both interfaces
        /// return the same colour.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
