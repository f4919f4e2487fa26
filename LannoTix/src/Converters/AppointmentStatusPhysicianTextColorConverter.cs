/*
 * Chooses the text colour for an appointment slot from its status and physician colour, using the
 * text-colour palettes in Dictionaries for the pending, confirmed and cancelled groups. Its
 * branches mirror AppointmentStatusPhysicianColorConverter, so a status added to one switch needs
 * the same case here.
 */
using System;
using System.Globalization;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class AppointmentStatusPhysicianTextColorConverter : IValueConverter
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
      // An appointment with no physician uses the Blue palette entry.
      var physicianColor = appointment.Physician?.PhysicianColor ?? SlotColor.Blue;

      switch (appointment.Status)
      {
        case AppointmentStatus.ToBeConfirmed:
        case AppointmentStatus.ToBeCancelled:
          // Private pending or confirmed appointments get fixed greens instead of a palette entry.
          // For example, a private Confirmed appointment yields GreenColor whatever the physician
          // colour.
          return appointment.IsPrivate ? LightGreenColor : MaterialTheme.GetColor(Dictionaries.ToBeConfirmedSlotTextColors, physicianColor);
        case AppointmentStatus.Confirmed:
        case AppointmentStatus.InWaitingRoow:
        case AppointmentStatus.Present:
          return appointment.IsPrivate ? GreenColor : MaterialTheme.GetColor(Dictionaries.ConfirmedSlotTextColors, physicianColor);
        case AppointmentStatus.NotConfirmed:
        case AppointmentStatus.Cancelled:
        case AppointmentStatus.Absent:
          return MaterialTheme.GetColor(Dictionaries.CancelledSlotTextColors, physicianColor);
        case AppointmentStatus.Available:
          return GrayColor;
        // Statuses not listed in the cases throw ArgumentOutOfRangeException.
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
