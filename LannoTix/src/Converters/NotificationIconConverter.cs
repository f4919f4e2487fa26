/*
 * Picks an AwesomeV5 icon for a notification type from Dictionaries.NotificationTypeIconChar.
 * Unmapped types and non-NotificationType input show QuestionCircle.
 */
using System;
using System.Globalization;
using Mobile.Core.Views.AwesomeV5;
using LannoTix.Helpers;
using LannoTix.Models.Db;
using Xamarin.Forms;

namespace LannoTix.Converters
{
public class NotificationIconConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is NotificationType nt))
      {
        return AwesomeCharV5.QuestionCircle;
      }
      // The looked-up value passes through int and is cast to AwesomeCharV5, so both branches
      // return the same enum type.
      return (AwesomeCharV5)(Dictionaries.NotificationTypeIconChar.TryGetValue(nt, out var icon) ? (int)icon : (int)AwesomeCharV5.QuestionCircle);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
