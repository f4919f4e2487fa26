using System;
using System.Globalization;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// Date and time as "dd/MM/yyyy HH:mm"; anything else gives an empty text.
  /// </summary>
  public class ShortDateTimeConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value is DateTime date ? date.ToString("dd/MM/yyyy HH:mm", culture) : string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
