/*
 * Holds the two status sets that AppointmentHelper uses to grade booking conflicts.
 */
using System.Collections.Generic;
using LannoTix.Models;

namespace LannoTix.Helpers
{
    internal class AppointmentStatusExtension
    {
        /// <summary>
        /// ConflictsCount counts these statuses; the set is the confirmed set below plus
        /// ToBeConfirmed.
        /// </summary>
        public static readonly IEnumerable<AppointmentStatus> StatusesAppointmentTaken = new List<AppointmentStatus>
            {
                AppointmentStatus.ToBeConfirmed,
                AppointmentStatus.Confirmed,
                AppointmentStatus.Present,
                AppointmentStatus.InWaitingRoow
            };

        /// <summary>
        /// Any match sets IsConflictedConfirmed.
        /// </summary>
        public static readonly IEnumerable<AppointmentStatus> AppointmentConfirmedStatuses = new List<AppointmentStatus>
            {
                AppointmentStatus.Confirmed,
                AppointmentStatus.Present,
                AppointmentStatus.InWaitingRoow
            };
    }
}
