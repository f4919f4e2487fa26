/*
 * Binding converters for bools: a two-way negation and French yes/no text. Only a boxed true
 * counts as true; null or any other value counts as false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both directions negate, so a two-way binding round-trips; null gives true.
            return !(value is true);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is true);
        }
    }

    public class BoolToStringConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            // Oui for true, Non for false, null or anything else; the inverse converter swaps
            // them.
            return value is true ? "Oui" : "Non";
        }
    }

    public class InverseBoolToStringConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            return value is true ? "Non" : "Oui";
        }
    }

    /// <summary>
    /// Declared by the resources but bound nowhere: the value passes through.
    /// </summary>
    public class ButtonToggleConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            return value;
        }
    }
}
