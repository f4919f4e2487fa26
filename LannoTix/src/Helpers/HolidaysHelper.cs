/*
 * Works out which holiday regions apply to a country and postal code, and lists the bank holidays
 * of those regions in a date range. GetRegions turns a country and zip code into a flags value,
 * and NextHolidays uses it to filter the holidays that BankHoliday returns for each year. ToString
 * and FromString turn a flags value into a space-separated list of names and back, so a region set
 * can be stored as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Models;
using LannoTix.Models.Enums;

namespace LannoTix.Helpers
{
    public class HolidaysHelper
    {
        private readonly string _physicianId;

        public HolidaysHelper(string physicianId)
        {
            _physicianId = physicianId;
        }


        /// <summary>
        /// France always gets its base flag plus at most one sub-region, because the zip ranges
        /// form an else-if chain; for example 97412 gives France | Reunion and 67500 gives France |
        /// AlsaceMoselle. A null zipcode fails every comparison, so it leaves France alone. Other
        /// listed countries ignore the zip, and any unlisted country returns None.
        /// </summary>
        public static HolidayRegion GetRegions(CountryEnum country, int? zipcode)
        {
            var res = HolidayRegion.None;

            switch (country)
            {

                case CountryEnum.France:

                    res |= HolidayRegion.France;

                    if (zipcode >= 97100 && zipcode < 97200)
                    {
                        res |= HolidayRegion.Guadeloupe;
                    }

                    else if (zipcode >= 97200 && zipcode < 97300)
                    {
                        res |= HolidayRegion.Martinique;
                    }

                    else if (zipcode >= 97300 && zipcode < 97400)
                    {
                        res |= HolidayRegion.Guyane;
                    }

                    else if (zipcode >= 97400 && zipcode < 97500)
                    {
                        res |= HolidayRegion.Reunion;
                    }

                    else if (zipcode >= 97600 && zipcode < 97700)
                    {
                        res |= HolidayRegion.Mayotte;
                    }

                    else if ((zipcode >= 57000 && zipcode < 58000) ||
                             (zipcode >= 67000 && zipcode < 69000))
                    {
                        res |= HolidayRegion.AlsaceMoselle;
                    }

                    break;

                case CountryEnum.Swiss:
                    res |= HolidayRegion.Swiss;
                    break;

                case CountryEnum.Belgium:
                    res |= HolidayRegion.Belgium;
                    break;

                case CountryEnum.Luxembourg:
                    res |= HolidayRegion.Luxembourg;
                    break;
            }

            return res;
        }


        public static IEnumerable<Holiday> NextHolidays(CountryEnum country, int? zipcode, DateTime from, DateTime to)
        {
            var regions = GetRegions(country, zipcode);
            return NextHolidays(regions, from, to);
        }


        public static IEnumerable<Holiday> NextHolidays(HolidayRegion regions, DateTime from, DateTime to)
        {
            // Starts with the holidays of the first year; the filters below keep only those that
            // share a flag with regions and fall between from and to, with both ends included.
            var all = BankHoliday.JoursFeries(from.Year);

            if (from.Year == to.Year)
            {
                return all
                    .Where(x => (regions & x.Region) != 0 &&
                                x.Date >= from &&
                                x.Date <= to)
                    .ToArray();
            }

            // Adds each later year up to to.Year, so a range from December 2023 to January 2025
            // uses three years. If to.Year is before from.Year, no years are added and no date
            // passes the filter.
            for (var i = from.Year + 1; i <= to.Year; i++)
            {
                all = all.Concat(BankHoliday.JoursFeries(i));
            }

            return all
                .Where(x => (regions & x.Region) != 0 &&
                            x.Date >= from &&
                            x.Date <= to)
                .ToArray();
        }

        /// <summary>
        /// Builds names in a fixed order, each followed by a space, so France | Reunion gives
        /// "France Reunion " with a trailing space, and None gives an empty string.
        /// </summary>
        public static string ToString(HolidayRegion region)
        {
            var res = string.Empty;

            if ((region & HolidayRegion.France) != 0)
            {
                res += HolidayRegion.France + " ";
            }

            if ((region & HolidayRegion.AlsaceMoselle) != 0)
            {
                res += HolidayRegion.AlsaceMoselle + " ";
            }

            if ((region & HolidayRegion.Reunion) != 0)
            {
                res += HolidayRegion.Reunion + " ";
            }

            if ((region & HolidayRegion.Mayotte) != 0)
            {
                res += HolidayRegion.Mayotte + " ";
            }

            if ((region & HolidayRegion.Martinique) != 0)
            {
                res += HolidayRegion.Martinique + " ";
            }

            if ((region & HolidayRegion.Guadeloupe) != 0)
            {
                res += HolidayRegion.Guadeloupe + " ";
            }

            if ((region & HolidayRegion.Guyane) != 0)
            {
                res += HolidayRegion.Guyane + " ";
            }

            if ((region & HolidayRegion.Luxembourg) != 0)
            {
                res += HolidayRegion.Luxembourg + " ";
            }

            if ((region & HolidayRegion.Swiss) != 0)
            {
                res += HolidayRegion.Swiss + " ";
            }

            if ((region & HolidayRegion.Belgium) != 0)
            {
                res += HolidayRegion.Belgium + " ";
            }

            return res;
        }

        /// <summary>
        /// Checks each name by substring, so the output of ToString parses back to the same flags
        /// and unknown words are ignored. A null res throws.
        /// </summary>
        public static HolidayRegion FromString(string res)
        {
            var regions = HolidayRegion.None;

            if (res.Contains(nameof(HolidayRegion.France)))
                regions |= HolidayRegion.France;

            if (res.Contains(nameof(HolidayRegion.AlsaceMoselle)))
                regions |= HolidayRegion.AlsaceMoselle;

            if (res.Contains(nameof(HolidayRegion.Reunion)))
                regions |= HolidayRegion.Reunion;

            if (res.Contains(nameof(HolidayRegion.Mayotte)))
                regions |= HolidayRegion.Mayotte;

            if (res.Contains(nameof(HolidayRegion.Martinique)))
                regions |= HolidayRegion.Martinique;

            if (res.Contains(nameof(HolidayRegion.Guadeloupe)))
                regions |= HolidayRegion.Guadeloupe;

            if (res.Contains(nameof(HolidayRegion.Guyane)))
                regions |= HolidayRegion.Guyane;

            if (res.Contains(nameof(HolidayRegion.Luxembourg)))
                regions |= HolidayRegion.Luxembourg;

            if (res.Contains(nameof(HolidayRegion.Swiss)))
                regions |= HolidayRegion.Swiss;

            if (res.Contains(nameof(HolidayRegion.Belgium)))
                regions |= HolidayRegion.Belgium;

            return regions;
        }
    }
}
