/*
 * Holds one Vega treatment keyed by NumOrdo, with RefBenef and RefPs references, an archive flag,
 * a prescription date, a CotationQuote string and three integer ratio fields named by number.
 */
using System;
using LannoTix.Models;
using LannoTix.Models.Bridge;
using LannoTix.Models.Enums;

namespace LannoTix.Models.Vega
{
    public class VegaTreatment
    { 
        public string NumOrdo { get; set; }
        
        public string RefBenef { get; set; }
        
        public string RefPs { get; set; }
        
        public bool IsArchive { get; set; }
        public DateTime PrescriptionDate { get; set; }
        public string CotationQuote { get; set; }
        public int Ratio1610 { get; set; }
        public int Ratio1620 { get; set; }
        public int Ratio1630 { get; set; }
    }
}
