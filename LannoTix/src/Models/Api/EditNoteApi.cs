/*
 * Wraps a note for editing, with a flag marking it as an appointment note and an optional integer
 * icon array that is null by default.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class EditNoteApi
    {
        [JsonProperty(PropertyName = "a")]
        public bool IsAppointment { get; set; }
        
        [JsonProperty(PropertyName = "n")]
        public NoteApi Note { get; set; }

        [JsonProperty(PropertyName = "i")]
        public int[] Icons { get; set; } = null;
    }
}
