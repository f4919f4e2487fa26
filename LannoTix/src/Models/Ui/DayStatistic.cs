/*
 * Holds a count for one day with its date and a processed flag; ToString prints the day, then the
 * count.
 */
using System;

namespace LannoTix.Models.Ui
{
    public class DayStatistic
    {
        public int Stat { get; set; }
        public int Day { get; set; }
        public DateTime Date { get; set; }
        public bool IsProcessed { get; set; }

        public override string ToString()
        {
            return $"{Day} {Stat}";
        }
    }
}
