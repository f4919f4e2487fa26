using System;
using System.Globalization;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// A positive count is shown in red, zero or nothing in grey.
  /// </summary>
  public class CountToColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return (value is int count && count > 0 ? MaterialColorEnum.Red600 : MaterialColorEnum.Grey700).EnumToColor();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
