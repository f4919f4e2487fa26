/*
 * Line spacing choices, each carrying an icon, a French label and a multiplier through attributes.
 * Small is set to 2, so Bigger and Biggest follow as 3 and 4, and the value 1 matches no member.
 */
using Mobile.Core.Attributes;
using Mobile.Core.Interfaces;
using Xamarin.Forms;

namespace LannoTix.Models.Db
{
    public enum LineHeight
    {
        [EnumImage("detail")]
        [EnumName("Normale")]
        [EnumValue(1.538D)]
        Normal,

        [EnumImage("detail")]
        [EnumName("Petite")]
        [EnumValue(1.2D)]
        Small = 2,

        [EnumImage("detail")]
        [EnumName("Plus grande")]
        [EnumValue(1.714D)]
        Bigger,

        [EnumImage("detail")]
        [EnumName("Plus grande")]
        [EnumValue(1.8D)]
        Biggest
    }
}
