/*
 * Packages a patient, a physician-patient relation, a mail address and a user name. Whenever the
 * relation is assigned, including in the constructor, its hour and minute numbers become the
 * StartHour and EndHour strings.
 */
using LannoTix.Models.Db;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class PatientEditModelApi
    {
        private PhysicianPatientRelation _physicianPatientRelation;

        public PatientEditModelApi(Patient patient, PhysicianPatientRelation physicianPatientRelation)
        {
            Patient = patient;
            PhysicianPatientRelation = physicianPatientRelation;
        }
        [JsonProperty(PropertyName = "p")]
        public Patient Patient { get; set; }
        [JsonProperty(PropertyName = "m")]
        public string Mail { get; set; }

        [JsonProperty(PropertyName = "r")]
        public PhysicianPatientRelation PhysicianPatientRelation
        {
            get => _physicianPatientRelation;
            set
            {
                _physicianPatientRelation = value;
                // Hours count as valid only from 1 to 23, so hour 0 falls back like any
                // out-of-range value. For example, StartHour 9 with StartMinute 5 gives "9:05",
                // while hour 0 or 24 gives "8:00". The value must not be null, because its fields
                // are read at once.
                if (value.StartHour > 0 && value.StartHour <= 23 && value.StartMinute >= 0 && value.StartMinute <= 59)
                {
                    StartHour = $"{value.StartHour}:{value.StartMinute:00}";
                }
                else
                {
                    StartHour = "8:00";
                }

                if (value.EndHour > 0 && value.EndHour <= 23 && value.EndMinute >= 0 && value.EndMinute <= 59)
                {
                    EndHour = $"{value.EndHour}:{value.EndMinute:00}";
                }
                else
                {
                    EndHour = "17:00";
                }
            }
        }
        [JsonProperty(PropertyName = "u")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "s")]
        public string StartHour { get; set; }

        [JsonProperty(PropertyName = "e")]
        public string EndHour { get; set; }
    }
}
