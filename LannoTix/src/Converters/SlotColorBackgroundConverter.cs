/*
 * Turns an optional slot colour into a background colour from the cancelled-slot palette, using
 * Gray200 when no colour is set.
 */
using System;
using System.Globalization;
using Mobile.Forms.Core.Extensions;
using LannoTix.Helpers;
using LannoTix.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class SlotColorBackgroundConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return SlotColorToBackgroundColor((SlotColor?)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// This method is static, so code can get the same colour without a binding. A null input
    /// selects Gray200 rather than a palette entry.
    /// </summary>
    public static Color SlotColorToBackgroundColor(SlotColor? slotColor) =>
      slotColor != null ? MaterialTheme.GetColor(Dictionaries.CancelledSlotColors, slotColor.Value) : Mobile.Core.Views.Materials.MaterialColorEnum.Gray200.EnumToColor();
  }
}
