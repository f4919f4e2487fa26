/*
 * Maps the item count of a bound sequence to a Material colour: 0–2 items give BlueGrey200, 3–5
 * give Orange200, and 6 or more give Orange500.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class ListCountToColorConverter: IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The sequence is counted again for each threshold check. For 4 items this test fails and
      // the next one returns Orange200.
      if ((value as IEnumerable<object>).Count() <= 2)
      {
        return MaterialColorEnum.BlueGrey200.EnumToColor();
      }
      if ((value as IEnumerable<object>).Count() <= 5)
      {
        return MaterialColorEnum.Orange200.EnumToColor();
      }
      return MaterialColorEnum.Orange500.EnumToColor();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
