using System;
using System.Globalization;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// True in the success colour, false or nothing in the error colour.
  /// </summary>
  public class BoolToColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value is true ? Theme.SucceedColor : Theme.ErrorColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
