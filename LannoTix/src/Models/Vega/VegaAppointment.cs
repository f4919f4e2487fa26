/*
 * Holds one Vega appointment: the local AppointmentId, physician and reference strings, the day in
 * Date with start and end as TimeSpan offsets, a recurrence end, subject, whole-day flag and a raw
 * integer Status.
 */
using System;
using LannoTix.Models.Enums;
using SQLite;

namespace LannoTix.Models.Vega
{
    public class VegaAppointment
    { 
        public int AppointmentId { get; set; }
        public string PhysicianId { get; set; }
        public string IdRdv { get; set; }
        public string RefPs { get; set; }
        public string RefBenef { get; set; }
        public string NumOrdo { get; set; }
        
        public DateTime Date { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
        public DateTime RecurrenceEnd { get; set; }

        public string Subject { get; set; }

        public bool IsWholeDay { get; set; }
        public int Status { get; set; }
    }
}
