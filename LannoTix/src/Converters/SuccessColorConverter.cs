using System;
using System.Globalization;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// Background of a sent item: light green once true, transparent otherwise.
  /// </summary>
  public class SuccessColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value is true ? Theme.BoxGreenColor : Color.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
