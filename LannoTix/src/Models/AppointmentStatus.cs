/*
 * Appointment states whose Description holds the French status text; Available, Confirmed and
 * Cancelled have an empty one. Available is 0, so it is the default value.
 */
using System.ComponentModel;

namespace LannoTix.Models
{
    public enum AppointmentStatus
    {
        [Description("")]
        Available,
        [Description("À confirmer")]
        ToBeConfirmed,
        [Description("")]
        Confirmed,
        [Description("Non confirmée")]
        NotConfirmed,
        [Description("À annuler")]
        ToBeCancelled,
        [Description("")]
        Cancelled,
        [Description("En salle d'attente")]
        InWaitingRoow,
        [Description("Présent")]
        Present,
        [Description("Absent")]
        Absent,
    }
}
