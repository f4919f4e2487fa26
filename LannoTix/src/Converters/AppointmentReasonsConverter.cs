using System;
using System.Globalization;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// The reasons of an appointment joined by commas; anything else gives an empty text.
  /// </summary>
  public class AppointmentReasonsConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value is IEnumerable reasons && !(value is string) ? string.Join(", ", reasons.Cast<object>()) : string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
