/*
 * Renders a bit-flag integer as a space-separated string of AwesomeV5 glyphs, one for each
 * Dictionaries.SlotIcons entry it matches.
 */
using System;
using System.Globalization;
using Mobile.Core.Views.AwesomeV5;
using LannoTix.Helpers;
using LannoTix.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class IntToSlotIconsConverter: IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var val = (int)value;
      if (val == default(int))
      {
        return null;
      }
      var result = string.Empty;
      foreach (var slotIcon in Dictionaries.SlotIcons)
      {
        // A key matches when any of its bits are set in the value. For example, with keys 1, 2 and
        // 4 and a value of 5, the icons for 1 and 4 are joined.
        if (((int) slotIcon.Key & val) != default(int))
        {
          result += AwesomeV5.Icons[slotIcon.Value] + " ";
        }
      }
      return result.Trim();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
