/*
 * Shows a slot colour as its entry in the confirmed-slot palette of Dictionaries.
 */
using System;
using System.Globalization;
using LannoTix.Helpers;
using LannoTix.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class SlotColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The value is unboxed directly, so it must be a boxed SlotColor. Null or another type
      // throws.
      var slotColor = (SlotColor) value;
      return MaterialTheme.GetColor(Dictionaries.ConfirmedSlotColors, slotColor);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
