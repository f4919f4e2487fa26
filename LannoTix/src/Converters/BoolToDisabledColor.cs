/*
 * Returns Primary only when bound to false. True, null or any non-bool value gives SecondaryText.
 */
using System;
using System.Globalization;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class BoolToDisabledColor : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A non-bool becomes null under 'as', and null != false, so it takes this branch too.
      if (value as bool? != false)
      {
        return Theme.SecondaryText;
      }

      return Theme.Primary;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
