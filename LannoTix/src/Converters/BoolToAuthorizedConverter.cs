/*
 * Turns a bound permission flag into French text for display: only a boxed true gives "Autorisé",
 * while false, null or any other value gives "Refusé", and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// Text of a permission state.
  /// </summary>
  public class BoolToAuthorizedConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value is true ? "Autorisé" : "Refusé";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
