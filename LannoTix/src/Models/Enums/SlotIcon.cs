/*
 * Icon bit flags, one bit per icon, from bit 0 (Check, 1) up to bit 23 (Birthday, 8388608), so any
 * set of icons fits in a 32-bit int. Icons combine with a bitwise OR: Check | Flag | Bell is 1 + 4
 * + 8 = 13, and each can be tested with a mask. No member is 0, so an empty set has no name.
 */
using LannoTix.Properties;
using System;
using Xamarin.Forms;

namespace LannoTix.Models.Enums
{
    [Flags]
    public enum SlotIcon
    {
        Check = 0b00000000000000000000000000000001,
        Times = 0b00000000000000000000000000000010,
        Flag = 0b00000000000000000000000000000100,
        Bell = 0b00000000000000000000000000001000,
        Phone = 0b00000000000000000000000000010000,
        Exclamation = 0b00000000000000000000000000100000,
        Filetext = 0b00000000000000000000000001000000,
        Book = 0b00000000000000000000000010000000,
        Calendar = 0b00000000000000000000000100000000,
        AddressCard = 0b00000000000000000000001000000000,
        CreditCard = 0b00000000000000000000010000000000,
        Play = 0b00000000000000000000100000000000,
        Stop = 0b00000000000000000001000000000000,
        Refresh = 0b00000000000000000010000000000000,
        Female = 0b00000000000000000100000000000000,
        Male = 0b00000000000000001000000000000000,
        Heart = 0b00000000000000010000000000000000,
        Ambulance = 0b00000000000000100000000000000000,
        HSquare = 0b00000000000001000000000000000000,
        Deafness = 0b00000000000010000000000000000000,
        Blind = 0b00000000000100000000000000000000,
        Wheelchair = 0b00000000001000000000000000000000,
        Euro = 0b00000000010000000000000000000000,
        Birthday = 0b00000000100000000000000000000000
    }
}
