/*
 * Carries a physician's user Id, color and names in compact JSON and rebuilds a Physician from
 * them. SmsOffice keys these by ApplicationUserId to attach physicians to appointments.
 */
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class PhysicianSMSColorDTO
    {
        [JsonProperty(PropertyName = "aid")]
        public string ApplicationUserId { get; set; }
        [JsonProperty(PropertyName = "col")]
        public SlotColor PhysicianColor { get; set; }
        [JsonProperty(PropertyName = "n")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string FirstName { get; set; }
        /// <summary>
        /// Only these four fields are set; every other Physician member keeps its default.
        /// </summary>
        public Physician ToPhysician() => new Physician
        {
            ApplicationUserId = ApplicationUserId,
            PhysicianColor = PhysicianColor,
            LastName = LastName,
            FirstName = FirstName
        };
    }
}
