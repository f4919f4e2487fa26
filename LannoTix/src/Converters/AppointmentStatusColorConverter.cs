/*
 * Turns an appointment or SMS log entry into a background colour from its status, always using the
 * Blue slot palette entry. Any other input gets a fixed light gray.
 */
using System;
using System.Globalization;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class AppointmentStatusColorConverter : IValueConverter
  {
    private static readonly Color GrayColor = Color.FromHex("#e1e1e1");
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      AppointmentStatus status;
      bool isPrivate = false;

      // SMS log items carry no privacy flag, so isPrivate stays false for them and only
      // appointments can get the private colouring.
      if (value is Appointment appointment)
      {
        status = appointment.Status;
        isPrivate = appointment.IsPrivate;
      }
      else if (value is SmsLogItem smsLogItem)
      {
        status = smsLogItem.Status;
      }
      else
      {
        return GrayColor;
      }
      
      return Dictionaries.AppointmentStatusBackgroundColor(status, SlotColor.Blue, isPrivate);
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
  }
}
