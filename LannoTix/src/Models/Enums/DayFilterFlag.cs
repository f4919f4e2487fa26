/*
 * Bit flags for days, where each day's bit is 1 shifted by its DayFilter value. Thursday, 4, gives
 * 16, and Monday with Friday gives 2 + 32 = 34.
 */
using System;

namespace LannoTix.Models.Enums
{
    [Flags]
    public enum DayFilterFlag
    {
        None = 0, // 0000
        Sunday = 1, // 0001
        Monday = 2, // 0010
        Tuesday = 4, // 0100
        Wednesday = 8, // 1000
        [ReadableEnum("Jeudi")]
        Thursday = 16,
        [ReadableEnum("Vendredi")]
        Friday = 32, // 0100000
        [ReadableEnum("Samedi")]
        Saturday = 64
    }
}
