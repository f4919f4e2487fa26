/*
 * Phone number stored by Id and exchanged as JSON, typed by PhoneNumberType. It points to its
 * owner through a string PhysicianId or a nullable int PatientId.
 */
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Models.Db
{
    public class PhoneNumber
    {
        [PrimaryKey]
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "p")]
        public string Phone { get; set; }
        [JsonProperty(PropertyName = "t")]
        public PhoneNumberType PhoneNumberType { get; set; }
        [JsonProperty(PropertyName = "ph")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "pa")]
        public int? PatientId { get; set; }
    }
}
