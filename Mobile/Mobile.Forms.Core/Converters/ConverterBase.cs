/*
 * Lets one-way converters write a single Convert without the culture; the interface members are
 * explicit, so only calls through IValueConverter reach them.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Converters
{
    /// <summary>
    /// A one-way converter.
    /// </summary>
    public abstract class ConverterBase : IValueConverter
    {
        protected abstract object Convert(object value, Type targetType, object parameter);

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A two-way binding writing back through such a converter throws here.
            throw new NotSupportedException();
        }
    }
}
