/*
 * Supported countries, each with a name, an image key and an EnumId. Numeric values and ids
 * differ: France is 0 with id 1, Canada is set to 11 with id 12, and Luxembourg to 12 with id 13.
 * Casting a member to int therefore does not give its id.
 */
using Mobile.Core.Attributes;

namespace LannoTix.Models.Enums
{
    public enum CountryEnum
    {
        [EnumName("France")]
        [EnumImage("france")]
        [EnumId(1)] France,

        [EnumName("Swiss")]
        [EnumImage("swiss")]
        [EnumId(2)] Swiss,

        [EnumName("Belgium")]
        [EnumImage("belgium")]
        [EnumId(3)] Belgium,

        [EnumName("Tunisia")]
        [EnumImage("tunisia")]
        [EnumId(4)] Tunisia,

        [EnumName("Algeria")]
        [EnumImage("algeria")]
        [EnumId(5)] Algeria,

        [EnumName("Marocco")]
        [EnumImage("marocco")]
        [EnumId(6)] Marocco,

        [EnumName("Canada")]
        [EnumImage("canada")]
        [EnumId(12)] Canada = 11,

        [EnumName("Luxembourg")]
        [EnumImage("luxembourg")]
        [EnumId(13)] Luxembourg = 12
    }
}
