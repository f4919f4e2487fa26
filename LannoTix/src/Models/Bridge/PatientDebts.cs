/*
 * Collects a patient's billing state: the sessions and appointments to bill, a separate count of
 * appointments to bill, reference strings, the last session date, the next or last appointment
 * date with a past flag, and a TotalSessions sum.
 */
using System;
using System.Collections.Generic;
using LannoTix.Models.Db;
using LannoTix.Models.Vega;

namespace LannoTix.Models.Bridge
{
    public class PatientDebts
    {
        public Patient Patient { get; set; }

        public IList<SessionPrice> SessionsToBill { get; set; }
        public IList<VegaAppointment> AppointmentsToBill { get; set; }
        public int AppointmentsToBillCount { get; set; }
        public IList<string> RefPs { get; set; }
        public DateTime LastSession { get; set; }
        public DateTime? NextOrLastAppointmentDate { get; set; }
        public bool IsPastAppointment { get; set; }
        public SessionPrice TotalSessions { get; set; }
    }
}
