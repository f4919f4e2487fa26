using Mobile.Core.Views.Materials;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Extensions
{
    public static class MaterialHelper
    {
        /// <summary>
        /// The palette colour; Color.Default for a value outside the palette.
        /// </summary>
        public static Color EnumToColor(this MaterialColorEnum color)
        {
            var hex = color.EnumToString();
            return hex == null ? Color.Default : Color.FromHex(hex);
        }
    }
}
