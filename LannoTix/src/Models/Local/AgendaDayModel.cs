/*
 * Groups one day's appointments with its date, a current-day flag and a user id. The date-only
 * constructor leaves IsCurrent false and UserId null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Interfaces.Api;

namespace LannoTix.Models.Local
{
    public class AgendaDayModel
    {
        public AgendaDayModel(DateTime date)
        {
            Date = date;
            // An empty sequence lets callers enumerate without a null check. Notes is set by
            // neither constructor and stays null until assigned.
            Appointments = Enumerable.Empty<Appointment>();
        }

        public AgendaDayModel(DateTime date, IEnumerable<Appointment> appointments, bool isCurrent, string userId)
        {
            Date = date;
            Appointments = appointments;
            IsCurrent = isCurrent;
            UserId = userId;
        }

        public DateTime Date { get; }

        public bool IsCurrent { get; }

        public string UserId { get; }

        public IEnumerable<Appointment> Appointments { get; }

        public IEnumerable<INote> Notes { get; set; }
    }
}
