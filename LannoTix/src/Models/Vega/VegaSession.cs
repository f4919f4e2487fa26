/*
 * Holds one Vega session row and converts it to a SessionPrice. ToSessionPrice copies the
 * treatment code, coefficient, night and weekend flags, date and RefPs. It also derives the travel
 * type from Comment and turns Extra into a fractional amount.
 */
using System;
using LannoTix.Models.Bridge;
using LannoTix.Models.Enums;

namespace LannoTix.Models.Vega
{
    public class VegaSession
    { 
        public string NumSeance2 { get; set; }
        public string RefPs { get; set; }
        public string RefBenef { get; set; }
        public string NumOrdo { get; set; }
        public int? NumFse { get; set; }
        public int State { get; set; }
        public int IsAtHome { get; set; }
        public string TreatmentCode { get; set; }
        public double TreatmentCoefficient { get; set; }
        public bool IsWeekend { get; set; }  
        public bool IsAtNight { get; set; }
        public int Extra { get; set; }
        public string Comment { get; set; }
        public DateTime Date { get; set; }
        public int IdRdv { get; set; }

        /// <summary>
        /// Travel type comes from the text after the first '=' in Comment. Text starting with "D"
        /// gives "D", and text starting with "IF" keeps up to its first three characters. Anything else
        /// leaves it null.
        /// </summary>
        public SessionPrice ToSessionPrice()
        {
            var typeDeplacement = default(string);
            if (!string.IsNullOrWhiteSpace(Comment))
            {
                // RemoveEmptyEntries drops empty pieces, so "x==D1" still gives "D1" as the second
                // piece, while "=D1" gives a single piece and no travel type.
                var strings = Comment.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                if (strings.Length > 1)
                {
                    // Both checks are case-sensitive, and "D" is tested first. "IFXY" gives "IFX",
                    // "IF" gives "IF", and "d1" gives nothing.
                    if (strings[1].StartsWith("D"))
                        typeDeplacement = "D";
                    else if (strings[1].StartsWith("IF"))
                        typeDeplacement = strings[1].Substring(0, Math.Min(3, strings[1].Length));
                }
            }

            // Extra is divided by 100.0 in floating point, so 250 becomes 2.5. IdRdv, NumFse,
            // State, IsAtHome and Comment are not carried over.
            return new SessionPrice
            {
                Type = TreatmentCode,
                Coefficient = TreatmentCoefficient,
                TravelType = typeDeplacement,
                IsAtNight = IsAtNight,
                IsWeekend = IsWeekend,
                Date = Date,
                ExtraPrice = Extra / 100.0,
                RefPs = RefPs
            };
        }
    }
}
