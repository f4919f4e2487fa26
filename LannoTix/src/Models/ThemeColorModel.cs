/*
 * Pairs a fixed SlotColor and name, set once in the constructor, with settable strings for each
 * appointment state (confirmed, to be confirmed, cancelled) and a matching text string for each,
 * plus Available, which has no text counterpart.
 */
using LannoTix.Models.Enums;
using SlotColor = LannoTix.Models.Enums.SlotColor;

namespace LannoTix.Models
{
    public class ThemeColorModel : IThemeColorModel
    {
        public ThemeColorModel(SlotColor slotColor, string name)
        {
            SlotColor = slotColor;
            Name = name;
        }

        public SlotColor SlotColor { get; }

        public string Name { get; }

        public string Confirmed { get; set; }

        public string ConfirmedText { get; set; }

        public string ToBeConfirmed { get; set; }
        public string ToBeConfirmedText { get; set; }
        public string Cancelled { get; set; }
        public string CancelledText { get; set; }
        public string Available { get; set; }

    }
}
