/*
 * Converters from hex text to a colour and from a bool to a height.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Converters
{
    public class HexToColorConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            // Null or empty text gives Color.Default.
            return value is string hex && hex.Length > 0 ? Color.FromHex(hex) : Color.Default;
        }
    }

    /// <summary>
    /// The height given as parameter when the value is true, else 0.
    /// </summary>
    public class HeightToHalfTopThicknessConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            // Invariant parsing reads a parameter of 12.5 as 12.5 on a French device; a missing
            // parameter with true throws.
            return value is true ? double.Parse(parameter.ToString(), CultureInfo.InvariantCulture) : 0d;
        }
    }
}
