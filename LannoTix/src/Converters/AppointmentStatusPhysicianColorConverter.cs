/*
 * Picks an appointment slot's background colour from its status and its physician's SlotColor.
 * Statuses fall into pending, confirmed and cancelled groups, each with its own palette in
 * Dictionaries, and the physician's SlotColor selects the entry within that palette.
 * Non-appointment input and Available slots are gray.
 */
using System;
using System.Globalization;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class AppointmentStatusPhysicianColorConverter : IValueConverter
  {
    private static readonly Color GrayColor = Color.FromHex("#e1e1e1");
    private static readonly Color LightGreenColor = Color.FromHex("#b3e4ab");
    private static readonly Color GreenColor = Color.FromHex("#79D06A");
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is Appointment appointment))
      {
        return GrayColor;
      }
      // An appointment without a physician uses the Blue entry of each palette.
      var physicianColor = appointment.Physician?.PhysicianColor ?? SlotColor.Blue;

      switch (appointment.Status)
      {
        case AppointmentStatus.ToBeConfirmed:
        case AppointmentStatus.ToBeCancelled:
          // Private appointments ignore the physician colour and get a fixed light green while
          // pending, or a fixed green once confirmed. Cancelled-group statuses stay on the palette
          // even when private.
          return appointment.IsPrivate ? LightGreenColor : MaterialTheme.GetColor(Dictionaries.ToBeConfirmedSlotColors, physicianColor);
        case AppointmentStatus.Confirmed:
        case AppointmentStatus.InWaitingRoow:
        case AppointmentStatus.Present:
          return appointment.IsPrivate ? GreenColor : MaterialTheme.GetColor(Dictionaries.ConfirmedSlotColors, physicianColor);
        case AppointmentStatus.NotConfirmed:
        case AppointmentStatus.Cancelled:
        case AppointmentStatus.Absent:
          return MaterialTheme.GetColor(Dictionaries.CancelledSlotColors, physicianColor);
        case AppointmentStatus.Available:
          return GrayColor;
        // Any status outside these groups throws rather than falling back to gray.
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
