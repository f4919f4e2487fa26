/*
 * Holds one invoice line keyed by RefPs and NumSeance, with treatment code and coefficient, ratio
 * code, and integer prices and social security ratio.
 */
namespace LannoTix.Models.Vega
{
    public class VegaInvoice
    { 
        public string RefPs { get; set; }
        public string NumSeance { get; set; }
        public string TreatmentCode { get; set; }
        public int TreatmentCoefficient { get; set; }
        public string RatioCode { get; set; }
        public int Price { get; set; }
        public int BasePrice { get; set; }
        public int SocialSecurityRatio { get; set; }
    }
}
