using System;
using System.Globalization;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  /// <summary>
  /// A date already past is shown in red, a coming one or none in grey.
  /// </summary>
  public class PastDateToColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return (value is DateTime date && date < DateTime.Now ? MaterialColorEnum.Red600 : MaterialColorEnum.Grey700).EnumToColor();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
