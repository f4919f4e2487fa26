/*
 * Bit flags for public-holiday regions that can be combined; France | AlsaceMoselle gives 1 + 2 =
 * 3, and None is 0.
 */
using System;

namespace LannoTix.Models
{
    [Flags]
    public enum HolidayRegion
    {
        None = 0,
        France = 1,
        AlsaceMoselle = 2,
        Reunion = 4,
        Mayotte = 8,
        Martinique = 16,
        Guadeloupe = 32,
        Guyane = 64,
        Luxembourg = 128,
        Swiss = 256,
        Belgium = 512
    }
}
