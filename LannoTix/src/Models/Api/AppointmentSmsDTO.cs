/*
 * Carries an appointment in compact JSON, with each property bound to a short key, and rebuilds an
 * Appointment from it; SmsOffice.ToAppointments runs that conversion for every entry it receives.
 */
using LannoTix.Models.Db;
using Newtonsoft.Json;
using System;

namespace LannoTix.Models.Api
{
    public class AppointmentSmsDTO
    {
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "s")]
        public string Subject { get; set; }
        [JsonProperty(PropertyName = "sa")]
        public AppointmentStatus Status { get; set; }
        [JsonProperty(PropertyName = "st")]
        public DateTime StartDateTime { get; set; }
        [JsonProperty(PropertyName = "et")]
        public DateTime EndDateTime { get; set; }
        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "paid")]
        public int? PatientId { get; set; }
        [JsonProperty(PropertyName = "pa")]
        public Patient Patient { get; set; }
        [JsonProperty(PropertyName = "ih")]
        public bool IsAtHome { get; set; }
        [JsonProperty(PropertyName = "b")]
        public bool BillReminder { get; set; }

        /// <summary>
        /// Subject, start and end go through the Appointment constructor and the other fields
        /// through the initializer. The caller decides IsForOfficeSMS, and SmsOffice passes true.
        /// </summary>
        public Appointment ToAppointment(bool isForOfficeSMS) => new Appointment(Subject, StartDateTime, EndDateTime)
        {
            Id = Id,
            Status = Status,
            PhysicianId = PhysicianId,
            PatientId = PatientId,
            Patient = Patient,
            IsAtHome = IsAtHome,
            IsForOfficeSMS = isForOfficeSMS,
            BillReminder = BillReminder,
        };
    }
}
