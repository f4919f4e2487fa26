/*
 * Converts received appointments and physicians into Appointment objects marked for office SMS.
 * Each appointment gets its physician attached by Id, and SetPhoneNumber is awaited for one
 * appointment at a time, in input order. SmsOfficeModel carries a trigger and an
 * include-to-be-confirmed flag.
 */
using LannoTix.Models.Db;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Models.Api
{
    public class SmsOffice
    {
        [JsonProperty(PropertyName = "a")]
        public IEnumerable<AppointmentSmsDTO> Appointments { get; set; }
        [JsonProperty(PropertyName = "b")]
        public IEnumerable<PhysicianSMSColorDTO> Physicians { get; set; }

        public async Task<List<Appointment>> ToAppointments()
        {
            // ToDictionary throws on two physicians with the same ApplicationUserId, and the
            // lookup below throws when an appointment's PhysicianId is not among them. A null
            // Physicians skips the lookup entirely.
            var physicians = Physicians?.ToDictionary(x => x.ApplicationUserId, x => x.ToPhysician());
            List<Appointment> officeAppointments = new List<Appointment>();
            foreach (var appointment in Appointments)
            {
                var origin = appointment.ToAppointment(true);
                if (physicians != null)
                {
                    origin.SetPhysician(physicians[origin.PhysicianId]);
                }
                await origin.SetPhoneNumber(true);
                officeAppointments.Add(origin);
            }

            return officeAppointments;
        }
    }

    public class SmsOfficeModel
    {
        [JsonProperty(PropertyName = "t")]
        public Enums.MobileSmsTrigger Trigger { get; set; }
        [JsonProperty(PropertyName = "i")]
        public bool IncludeToBeConfirmed { get; set; }
    }
}
