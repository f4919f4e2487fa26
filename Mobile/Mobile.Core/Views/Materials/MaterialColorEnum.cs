using System.ComponentModel;

namespace Mobile.Core.Views.Materials
{
    /// <summary>
    /// Material palette colours. A shade's value is its place in the palette (Red50 = 0, 14 shades
    /// a hue from Red to DeepOrange, 10 from Brown to BlueGrey, then Black, White), the numbers the
    /// XAML sets; the theme colours follow.
    /// </summary>
    [TypeConverter(typeof(MaterialColorEnumConverter))]
    public enum MaterialColorEnum
    {
        Red500 = 5,
        Red600 = 6,
        Red700 = 7,
        Red900 = 9,
        Blue50 = 70,
        Blue200 = 72,
        Blue300 = 73,
        Blue500 = 75,
        Blue600 = 76,
        Blue700 = 77,
        Blue_800 = 78,
        Blue900 = 79,
        LightBlue = 89,
        Green200 = 128,
        Green500 = 131,
        LightGreen700 = 147,
        Amber = 187,
        Orange200 = 198,
        Orange500 = 201,
        Orange700 = 203,
        Brown900 = 233,
        Grey100 = 235,
        Grey200 = 236,
        Grey300 = 237,
        Grey400 = 238,
        Grey500 = 239,
        Grey600 = 240,
        Grey700 = 241,
        BlueGrey200 = 246,
        BlueGrey = 249,
        Black = 254,
        White38 = 256,
        Divider,
        A700,
        Red = Red500,
        Blue = Blue500,
        Grey = Grey500,
        Gray200 = Grey200,
        Primary = LightBlue
    }

    /// <summary>
    /// Reads the value from XAML by name or by number: compiled XAML alone knows only names.
    /// </summary>
    public class MaterialColorEnumConverter : EnumConverter
    {
        public MaterialColorEnumConverter() : base(typeof(MaterialColorEnum))
        {
        }
    }
}
