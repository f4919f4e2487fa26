/*
 * Represents a priced session, with amounts stored as integers in hundredths, and can also fold
 * several sessions into one aggregate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LannoTix.Models.Bridge
{
    public class SessionPrice
    {
        public SessionPrice()
        {
        }
        
        /// <summary>
        /// Sums Total, TravelPrice, StandardPrice and BonusPrice over the list and keeps the latest
        /// Date, while the other fields stay at their defaults. An empty list returns early and
        /// leaves every amount at zero.
        /// </summary>
        public SessionPrice (IList<SessionPrice> sessions)
        {
            if (!sessions.Any())
                return;

            foreach (var session in sessions)
            {
                Total += session.Total;
                TravelPrice += session.TravelPrice;
                StandardPrice += session.StandardPrice;
                BonusPrice += session.BonusPrice;
                // Date starts at DateTime.MinValue, so the first session always replaces it. For
                // example, sessions on the 3rd and the 10th leave the 10th.
                if (Date < session.Date)
                    Date = session.Date;
            }
        }

        public string Type { get; set; }
        public double Coefficient { get; set; }
        public double ExtraPrice { get; set; }
        public string TravelType { get; set; }
        public bool IsWeekend { get; set; }
        public bool IsAtNight { get; set; }
        public DateTime Date { get; set; }

        public int Total { get; set; }
        public int TravelPrice { get; set; }
        public int StandardPrice { get; set; }
        public int BonusPrice { get; set; }
        public string RefPs { get; set; }

        /// <summary>
        /// Converts the integer total to a decimal amount: a Total of 4550 gives 45.5.
        /// </summary>
        public double TotalDouble => Total / 100.0;
    }
}
