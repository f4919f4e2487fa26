/*
 * Formats a notification's description from the template for its type in
 * Dictionaries.NotificationTypeToDescription, filled with the appointment date and patient name.
 * Non-notifications and unmapped types give an empty string.
 */
using System;
using System.Globalization;
using LannoTix.Helpers;
using LannoTix.Models.Db;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class NotificationDescriptionConverter : IValueConverter
  {
    private static readonly CultureInfo CultureInfo = new CultureInfo("FR-fr");
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is NotificationModel notif))
      {
        return string.Empty;
      }

      var patient = notif.Patient;
      var patientName = patient == null ? string.Empty : $"{patient.LastName} {patient.FirstName}";
      // Unlike the author variant, day and hour are not zero-padded: 5 March at 9:05 gives "5 mars
      // à 9:05".
      var dt = notif.AppointmentDate == null ? string.Empty : notif.AppointmentDate.Value.ToString("d MMMM à H:mm", CultureInfo);
      if (Dictionaries.NotificationTypeToDescription.TryGetValue(notif.NotificationType, out var origin))
      {
        return string.Format(origin, dt, patientName);
      }
      return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
