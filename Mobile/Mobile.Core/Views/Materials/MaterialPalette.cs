/*
 * Converts palette values to colour strings for the views; the static import of the enum lets each
 * switch arm name a member without the MaterialColorEnum prefix.
 */
using static Mobile.Core.Views.Materials.MaterialColorEnum;

namespace Mobile.Core.Views.Materials
{
    /// <summary>
    /// Extension class: call as color.EnumToString(). Aliases share their target's number, so Red
    /// matches the Red500 arm and gives "#F44336", and Primary gives LightBlue's colour; a number
    /// with no arm, such as one cast from an int, falls to null. Eight-digit strings put the alpha
    /// byte first.
    /// </summary>
    public static class MaterialPalette
    {
        /// <summary>
        /// The colour as "#RRGGBB" (or "#AARRGGBB"), null for a value outside the palette.
        /// </summary>
        public static string EnumToString(this MaterialColorEnum color) => color switch
        {
            Red500 => "#F44336",
            Red600 => "#E53935",
            Red700 => "#D32F2F",
            Red900 => "#B71C1C",
            Blue50 => "#E3F2FD",
            Blue200 => "#90CAF9",
            Blue300 => "#64B5F6",
            Blue500 => "#2196F3",
            Blue600 => "#1E88E5",
            Blue700 => "#1976D2",
            Blue_800 => "#1565C0",
            Blue900 => "#0D47A1",
            LightBlue => "#03A9F4",
            Green200 => "#A5D6A7",
            Green500 => "#4CAF50",
            LightGreen700 => "#689F38",
            Amber => "#FFC107",
            Orange200 => "#FFCC80",
            Orange500 => "#FF9800",
            Orange700 => "#F57C00",
            Brown900 => "#3E2723",
            Grey100 => "#F5F5F5",
            Grey200 => "#EEEEEE",
            Grey300 => "#E0E0E0",
            Grey400 => "#BDBDBD",
            Grey500 => "#9E9E9E",
            Grey600 => "#757575",
            Grey700 => "#616161",
            BlueGrey200 => "#B0BEC5",
            BlueGrey => "#607D8B",
            Black => "#000000",
            White38 => "#61FFFFFF",
            Divider => "#1F000000",
            A700 => "#2962FF",
            _ => null
        };
    }
}
