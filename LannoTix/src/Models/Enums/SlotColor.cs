/*
 * Colour palette used by notes and theme entries, with explicit values 0 to 27 and 11 unused.
 * Stored numbers therefore map by value rather than by position. Only GreenApple and BlueEmerald
 * carry a ReadableEnum label.
 */
using Xamarin.Forms;

namespace LannoTix.Models.Enums
{
    public enum SlotColor
    {
        Purple = 0,
        Green = 1,
        Yellow = 2,
        Red = 3,
        Orange = 4,
        PinkFuchsia = 5,

        [ReadableEnum("Vert Pomme")]
        GreenApple = 6,

        Cyan = 7,
        Grey = 8,

        [ReadableEnum("Bleu émeraude")]
        BlueEmerald = 9,

        Blue = 10,
        GreenChartreuse = 12,
        GreenLime = 13,
        BlueSea = 14,
        BlueSky = 15,
        BlueDuck = 16,
        OrangeSaffron = 17,
        GreenAlmond = 18,
        RedBordeaux = 19,
        OrangeGrapeFruit = 20,
        YellowChrome = 21,
        Pink = 22,
        PinkCandy = 23,
        WhiteCream = 24,
        Magenta = 25,
        Bronze = 26,
        Beige = 27
    }
}
