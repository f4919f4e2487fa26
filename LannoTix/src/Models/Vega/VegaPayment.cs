/*
 * Links a NumFse to a RefPs and a DateFse.
 */
using System;

namespace LannoTix.Models.Vega
{
    public class VegaPayment
    { 
        public int NumFse { get; set; }
        public string RefPs { get; set; }
        public DateTime DateFse { get; set; }
    }
}
