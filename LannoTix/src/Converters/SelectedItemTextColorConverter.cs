using System;
using System.Globalization;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// Text of a selected item in black, of the others in the cell colour.
  /// </summary>
  public class SelectedItemTextColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value is true ? Color.Black : Color.FromHex("#303030");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
