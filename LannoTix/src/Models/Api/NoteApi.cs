/*
 * Describes a note exchanged through the INote contract, with each property bound to a short JSON
 * key. It links a physician identifier and an optional patient, and carries a title, a message and
 * two dates. It also holds display settings for visibility in agenda and home, color and icons.
 */
using LannoTix.Interfaces.Api;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using System;

namespace LannoTix.Models.Api
{
    public class NoteApi : ModelBaseApi, INote
    {
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "paid")]
        public int? PatientId { get; set; }
        [JsonProperty(PropertyName = "t")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "m")]
        public string Message { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime CreationDate { get; set; }
        [JsonProperty(PropertyName = "d")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Color is nullable, so a note may carry no SlotColor at all; SelectedColor is a separate
        /// nullable integer.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public SlotColor? Color { get; set; }
        [JsonProperty(PropertyName = "iva")]
        public bool IsVisibleInAgenda { get; set; }
        [JsonProperty(PropertyName = "ivh")]
        public bool IsVisibleInHome { get; set; }
        [JsonProperty(PropertyName = "sc")]
        public int? SelectedColor { get; set; }
        [JsonProperty(PropertyName = "ic")]
        public int Icons { get; set; }
        [JsonProperty(PropertyName = "sic")]
        public int[] SelectedIcons { get; set; }
    }
}
