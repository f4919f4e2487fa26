/*
 * Pairs an office's patients with the physician-patient relations, each list under a short JSON
 * key.
 */
using LannoTix.Models.Db;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoTix.Models.Api.PatientModels
{
    public class OfficePatients
    {
        [JsonProperty(PropertyName = "r")]
        public List<PhysicianPatientRelation> PhysiciansInRelation { get; set; }
        [JsonProperty(PropertyName = "p")]
        public List<Patient> Patients { get; set; }
    }
}
