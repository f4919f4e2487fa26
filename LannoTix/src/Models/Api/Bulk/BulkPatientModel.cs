/*
 * Groups patient records with a list of physician identifiers and a source for bulk submission.
 * Each record wraps a Patient, along with metadata that is either copied from it or set beside it.
 */
using LannoTix.Models.Bridge;
using LannoTix.Models.Db;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LannoTix.Models.Api.Bulk
{
    public class BulkPatientModel
    {
        [JsonProperty(PropertyName = "p")]
        public IEnumerable<string> Physicians { get; set; }
        [JsonProperty(PropertyName = "q")]
        public IEnumerable<PatientAdminCreation> Patients { get; set; }
        [JsonProperty(PropertyName = "s")]
        public SoftwareSource Source { get; set; }
    }
    public class PatientAdminCreation
    {
        /// <summary>
        /// Deserializers use this parameterless path. It starts with an empty Patient, so Patient
        /// is not null before JSON fills it.
        /// </summary>
        public PatientAdminCreation()
        {
            Patient = new Patient();
        }
        /// <summary>
        /// Copies Motive and LocalModificationDateTime from the patient. CreationDate stays at
        /// default(DateTime) until it is set.
        /// </summary>
        public PatientAdminCreation(Patient patient)
        {
            Patient = patient;
            Motive = patient.Motive;
            LocalModificationDateTime = patient.LocalModificationDateTime;
        }
        [JsonProperty(PropertyName = "p")]
        public Patient Patient { get; set; }
        [JsonProperty(PropertyName = "mo")]
        public string Motive { get; set; }
        [JsonProperty(PropertyName = "cr")]
        public DateTime CreationDate { get; set; }
        [JsonProperty(PropertyName = "llmd")]
        public DateTime? LocalModificationDateTime { get; set; }
    }
}
