/*
 * Computes one year's public holidays for Belgium, France and several French regions, Luxembourg
 * and Switzerland, with each holiday tagged by the regions it applies to. Fixed-date holidays are
 * built directly from the year, and the movable ones are day offsets from the date returned by
 * Paque. JoursFeries gathers every factory's result into one date-ordered array and keeps it in a
 * static per-year cache, so later calls for the same year return that same array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Models;

namespace LannoTix.Helpers
{
    public static class BankHoliday
    {
        /// <summary>
        /// Maps a year to its sorted holiday array; only JoursFeries fills it and nothing clears
        /// it, so entries last for the life of the process.
        /// </summary>
        private static readonly Dictionary<int, IEnumerable<Holiday>> Cache = new Dictionary<int, IEnumerable<Holiday>>();

        /// <summary>
        /// Works only in int arithmetic, so every division truncates; a is the year's place in a
        /// 19-year cycle, b is the year divided by 100, and e ends as a day counted from March 1
        /// that may run past 31.
        /// </summary>
        private static DateTime Paque(int year)
        {
            var a = year % 19;
            var b = year / 100;
            var c = (b - (b / 4) - ((8 * b + 13) / 25) + (19 * a) + 15) % 30;
            // The correction is nonzero only when c is 28 or 29, because c/28 is 0 below 28: c =
            // 29 gives d = 28, and c = 28 gives 27 when a is above 10 and 28 otherwise; any
            // smaller c passes through unchanged.
            var d = c - ((c / 28) * (1 - (c / 28) * (29 / (c + 1)) * ((21 - a) / 11)));
            // The modulo term lies between 0 and 6 and d between 0 and 28, so e lies between 22
            // and 56 as a March day number that may spill into April.
            var e = d - (year + year / 4 + d + 2 - b + b / 4) % 7 + 28;
            var f = 3;
            // A day past 31 moves into April, so e = 35 becomes f = 4 and e = 4, which is April 4.
            if (e > 31)
            {
                f++;
                e -= 31;
            }

            return new DateTime(year, f, e);
        }

        /// <summary>
        /// Region values are combined with bitwise or, so one Holiday entry stands for several
        /// regions.
        /// </summary>
        public static Holiday JourDeLAn(int year)
        {
            return new Holiday
            {
                Date = new DateTime(year, 1, 1),
                Name = "Jour de l'an",
                Region = HolidayRegion.Belgium | HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss
            };
        }

        /// <summary>
        /// Movable holidays are offsets from Paque: -2 here, +1 for Lundi de Pâques, +39 for
        /// Ascension and +50 for Lundi de Pentecôte.
        /// </summary>
        public static Holiday VendrediSaint(int year)
        {
            return new Holiday
            {
                Date = Paque(year).AddDays(-2),
                Name = "Vendredi Saint",
                Region = HolidayRegion.AlsaceMoselle | HolidayRegion.Swiss,
            };
        }

        public static Holiday LundiDePaque(int year)
        {
            return new Holiday
            {
                Date = Paque(year).AddDays(1),
                Name = "Lundi de Pâques",
                Region = HolidayRegion.Belgium | HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss,
            };
        }

        /// <summary>
        /// Returns one entry per region because each region marks this day on a different date;
        /// FetesNationales uses the same pattern.
        /// </summary>
        public static IList<Holiday> AbolitionEsclavage(int year)
        {
            return new List<Holiday>
            {
                new Holiday
                {
                    Date = new DateTime(year, 4, 27),
                    Name = "Abolition de l'esclavage",
                    Region = HolidayRegion.Mayotte
                },

                new Holiday
                {
                    Date = new DateTime(year, 5, 22),
                    Name = "Abolition de l'esclavage",
                    Region = HolidayRegion.Martinique
                },

                new Holiday
                {
                    Date = new DateTime(year, 5, 27),
                    Name = "Abolition de l'esclavage",
                    Region = HolidayRegion.Guadeloupe
                },

                new Holiday
                {
                    Date = new DateTime(year, 6, 10),
                    Name = "Abolition de l'esclavage",
                    Region = HolidayRegion.Guyane
                },

                new Holiday
                {
                    Date = new DateTime(year, 12, 20),
                    Name = "Abolition de l'esclavage",
                    Region = HolidayRegion.Reunion
                }
            };
        }

        public static Holiday FeteDuTravail(int year)
        {
            return new Holiday
            {
                Date = new DateTime(year, 5, 1),
                Name = "Fête du travail",
                Region =  HolidayRegion.Belgium | HolidayRegion.France | HolidayRegion.Luxembourg |  HolidayRegion.Swiss,
            };
        }

        public static Holiday HuitMai1945(int year)
        {
            return new Holiday
            {
                Date = new DateTime(year, 5, 8),
                Name = "Victoire 1945",
                Region = HolidayRegion.France,
            };
        }

        public static Holiday JeudiAscension(int year)
        {
            return new Holiday
            {
                Date = Paque(year).AddDays(39),
                Name = "Jeudi de l'Ascension",
                Region =  HolidayRegion.Belgium | HolidayRegion.France | HolidayRegion.Luxembourg |  HolidayRegion.Swiss,
            };
        }

        public static Holiday LundiPentecote(int year)
        {
            return new Holiday
            {
                Date = Paque(year).AddDays(50),
                Name = "Lundi de Pentecôte",
                Region =  HolidayRegion.Belgium | HolidayRegion.France | HolidayRegion.Luxembourg |  HolidayRegion.Swiss,
            };
        }

        public static IList<Holiday> FetesNationales(int year)
        {
            return new List<Holiday>
            {
                new Holiday
                {
                    Date = new DateTime(year, 6, 23),
                    Name = "Fête nationale",
                    Region = HolidayRegion.Luxembourg
                },

                new Holiday
                {
                    Date = new DateTime(year, 7, 14),
                    Name = "Fête nationale",
                    Region = HolidayRegion.France
                },

                new Holiday
                {
                    Date = new DateTime(year, 7, 21),
                    Name = "Fête nationale",
                    Region = HolidayRegion.Belgium
                },

                new Holiday
                {
                    Date = new DateTime(year, 8, 1),
                    Name = "Fête nationale",
                    Region = HolidayRegion.Swiss
                }
            };
        }

        public static Holiday Assomption(int year)
        {
            return new Holiday
            {
                Date = new DateTime(year, 8, 15),
                Name = "Assomption",
                Region =  HolidayRegion.Belgium | HolidayRegion.France | HolidayRegion.Luxembourg
            };
        }

        public static Holiday Toussaint(int year)
        {
            return new Holiday
            {
                Date = new DateTime(year, 11, 1),
                Name = "La Toussaint",
                Region =  HolidayRegion.Belgium | HolidayRegion.France | HolidayRegion.Luxembourg
            };
        }

        public static Holiday Armistice(int year)
        {
            return new Holiday
            {
                Date = new DateTime(year, 11, 11),
                Name = "Armistice",
                Region =  HolidayRegion.Belgium | HolidayRegion.France
            };
        }

        public static Holiday Noel(int year)
        {
            return new Holiday
            {
                Date = new DateTime(year, 12, 25),
                Name = "Noël",
                Region =  HolidayRegion.Belgium | HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss
            };
        }

        public static Holiday SaintEtienne(int year)
        {
            return new Holiday
            {
                Date = new DateTime(year, 12, 26),
                Name = "Saint Etienne",
                Region =  HolidayRegion.AlsaceMoselle
            };
        }

        /// <summary>
        /// Returns the cached array when this year was built before; otherwise builds, sorts and
        /// caches it. A year outside 1 to 9999 makes the DateTime constructors throw before
        /// anything is cached.
        /// </summary>
        public static IEnumerable<Holiday> JoursFeries(int year)
        {
            if (Cache.TryGetValue(year, out var fete))
            {
                return fete;
            }

            // The list starts with the 9 regional entries from AbolitionEsclavage and
            // FetesNationales, and the initializer appends the 12 single holidays for 21 in all;
            // OrderBy is stable, so entries that share a date keep this order.
            fete = new List<Holiday>(AbolitionEsclavage(year).Concat(FetesNationales(year)))
            {
                JourDeLAn(year),
                VendrediSaint(year),
                LundiDePaque(year),
                FeteDuTravail(year),
                HuitMai1945(year),
                JeudiAscension(year),
                LundiPentecote(year),
                Assomption(year),
                Toussaint(year),
                Armistice(year),
                Noel(year),
                SaintEtienne(year)
            }.OrderBy(x => x.Date).ToArray();
            
            // Stores the array itself, so every later call for this year gets this same instance.
            Cache.Add(year, fete);
            return fete;
        }
    }
}
