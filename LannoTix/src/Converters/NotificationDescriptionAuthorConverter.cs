/*
 * Builds a notification's description by choosing a format template by author and notification
 * type, then filling in the appointment date, patient name and message. Physician-authored
 * notifications use NotificationPrivatePhysicianAuthor when PatientId is null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LannoTix.Helpers;
using LannoTix.Models.Db;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class NotificationDescriptionAuthorConverter : IValueConverter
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
      // Dates use fr-FR month names. For example, 5 March at 14:07 becomes "05 mars à 14:07". A
      // missing date gives an empty string.
      var dt = notif.AppointmentDate == null ? string.Empty : notif.AppointmentDate.Value.ToString("dd MMMM à HH:mm", CultureInfo);
      Dictionary<NotificationType, string> dict;
      if (notif.NotificationAuthor == NotificationAuthor.Patient)
      {
        dict = Dictionaries.NotificationTypePhysicianViewPatientAuthor;
      }
      else
      {
        dict = notif.PatientId == null ? Dictionaries.NotificationPrivatePhysicianAuthor : Dictionaries.NotificationTypePhysicianViewPhysicianAuthor;
      }
      if (dict.TryGetValue(notif.NotificationType, out var origin))
      {
        // Templates receive {0} as the date, {1} as the patient name and {2} as the message. A
        // type missing from the chosen dictionary yields an empty string.
        return string.Format(origin, dt, patientName, notif.Message);
      }
      return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
