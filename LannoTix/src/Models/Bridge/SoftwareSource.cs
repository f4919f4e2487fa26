/*
 * Bit flags for the local source software, one bit each; None is 0, and setting the first and
 * third bits gives 5.
 */
using System;

namespace LannoTix.Models.Bridge
{
    [Flags]
    public enum SoftwareSource
    {
        None = 0b00000000,
        Vega = 0b00000001,
        Kine4000 = 0b00000010,
        KineMax = 0b00000100,
    }
}
