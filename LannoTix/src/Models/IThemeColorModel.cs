/*
 * Theme entry for one SlotColor: a name, colour strings for the confirmed, to-be-confirmed,
 * cancelled and available states, and text colours for the first three.
 */
using LannoTix.Models.Enums;

namespace LannoTix.Models
{
    public interface IThemeColorModel
    {
        SlotColor SlotColor { get; }
        string Name { get; }
        string Confirmed { get; }
        string ConfirmedText { get; }
        string ToBeConfirmed { get; }
        string ToBeConfirmedText { get; }
        string Cancelled { get; }
        string CancelledText { get; }
        string Available { get; }
    }
}
