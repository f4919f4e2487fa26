/*
 * Links an IdRdv string to a NumSeance, with a reference to the VegaSession.
 */
namespace LannoTix.Models.Vega
{
    public class VegaSessionAppointmentRelation
    {
        public string IdRdv { get; set; }
        public string NumSeance { get; set; }
        public VegaSession VegaSession { get; set; }
    }
}
