/*
 * Chooses an AwesomeV5 glyph for an SMS log entry from its SmsType. Reminders, by-day sends,
 * all-patient sends and summaries each get their own icon.
 */
using System;
using System.Globalization;
using Mobile.Core.Views.AwesomeV5;
using LannoTix.Models.Db;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class SmsLogTypeToIconConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      switch ((SmsType)value)
      {
        case SmsType.Reminder:
          return AwesomeCharV5.CommentAlt;
        case SmsType.ByDay:
          return AwesomeCharV5.Calendar;
        case SmsType.AllPatients:
          return AwesomeCharV5.UsersClass;
        case SmsType.Summary:
          return AwesomeCharV5.MailBulk;
        // Any other SmsType value throws, so a new SMS type needs a case here before it can be
        // displayed.
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
