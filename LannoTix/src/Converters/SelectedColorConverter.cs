using System;
using System.Globalization;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// A selected flag to one of the two colours it is built with.
  /// </summary>
  public class SelectedColorConverter : IValueConverter
  {
    private readonly Color _selected;
    private readonly Color _unselected;

    public SelectedColorConverter(Color selected, Color unselected)
    {
      _selected = selected;
      _unselected = unselected;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value is true ? _selected : _unselected;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
