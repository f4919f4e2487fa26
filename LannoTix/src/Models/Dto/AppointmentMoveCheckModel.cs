/*
 * Wraps the move-check results. The constructor starts Results as an empty sequence, so it is not
 * null unless null is assigned later.
 */
using System.Collections.Generic;
using System.Linq;
using LannoTix.Interfaces;
using Newtonsoft.Json;

namespace LannoTix.Models.Dto
{
    public class AppointmentMoveCheckModel
    {
        public AppointmentMoveCheckModel()
        {
            Results = Enumerable.Empty<AppointmentMoveCheckDTO>();
        }

        [JsonProperty(PropertyName = "c")]
        public IEnumerable<AppointmentMoveCheckDTO> Results { get; set; }

    }
}
