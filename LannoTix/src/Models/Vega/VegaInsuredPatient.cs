/*
 * Links an int RefBenef to a social security identifier string.
 */
namespace LannoTix.Models.Vega
{
    public class VegaInsuredPatient
    {
        public int RefBenef { get; set; }
        public string SocialSecurityIdentifier { get; set; }
    }
}
