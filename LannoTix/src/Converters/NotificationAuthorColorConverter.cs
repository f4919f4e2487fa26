/*
 * Gives a notification author a box colour: green for patients, blue for any other author, and
 * gray when the bound value is not a NotificationAuthor.
 */
using System;
using System.Globalization;
using LannoTix.Models.Db;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class NotificationAuthorColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is NotificationAuthor notificationAuthor))
      {
        return Theme.BoxGrayColor;
      }

      // Only Patient is singled out; every other author value falls through to blue.
      return notificationAuthor == NotificationAuthor.Patient ? Theme.BoxGreenColor : Theme.BoxBlueColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
