/*
 * Defines the fixed palette of appointment slot colors and a lookup that turns a chosen color into
 * a Xamarin.Forms Color. Each ThemeColorModel pairs a SlotColor value with a French display name.
 * It also holds hex strings for confirmed, to-be-confirmed, cancelled and available slot
 * backgrounds, plus text colors drawn on the first three. The palette is built once, when the type
 * is first used, and exposed read-only. GetColor works on any dictionary keyed by SlotColor and
 * falls back instead of failing when the key is absent.
 */
using System.Collections.Generic;
using System.Linq;
using LannoTix.Models;
using LannoTix.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.Helpers
{
	/// <summary>
	/// Every member shown is static, so the class is used without an instance.
	/// </summary>
	public class MaterialTheme
	{
		/// <summary>
		/// The list is sorted by display name after construction. An entry's position therefore
		/// follows the alphabetical order of those names, not the order written here or the
		/// SlotColor declaration order, so locate entries by their SlotColor rather than by index.
		/// OrderBy without a comparer uses the current culture's string comparison. It is evaluated
		/// only once, during static initialization, and that decides where accented names such as
		/// "Bleu Émeraude" land.
		/// </summary>
		public static readonly IReadOnlyList<IThemeColorModel> SlotColorsList = new List<IThemeColorModel>
		{
			new ThemeColorModel(SlotColor.Purple, "Violet")
			{
				// Values are hex strings parsed by Color.FromHex. Six digits give an opaque RGB
				// color. The eight-digit text colors used by several later entries put an alpha
				// byte before the RGB part, giving a partly transparent black. Each text value is
				// drawn on the matching background, so changing one background means checking its
				// text value too. Available has no text counterpart.
				Confirmed = "#9C27B0",
				ConfirmedText = "#FFFFFF",
				ToBeConfirmed = "#CE93D8",
				ToBeConfirmedText = "#000000",
				Cancelled = "#E1BEE7",
				CancelledText = "#000000",
				Available = "#F3E5F5"
			},
			new ThemeColorModel(SlotColor.Green, "Vert")
			{
				Confirmed = "#4CAF50",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#A5D6A7",
				ToBeConfirmedText = "#000000",
				Cancelled = "#C8E6C9",
				CancelledText = "#000000",
				Available = "#E8F5E9"
			},
			new ThemeColorModel(SlotColor.Yellow, "Jaune")
			{
				Confirmed = "#FFEB3B",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#FFF59D",
				ToBeConfirmedText = "#000000",
				Cancelled = "#FFF9C4",
				CancelledText = "#000000",
				Available = "#FFFDE7"
			},
			new ThemeColorModel(SlotColor.Red, "Rouge")
			{
				Confirmed = "#F44336",
				ConfirmedText = "#FFFFFF",
				ToBeConfirmed = "#EF9A9A",
				ToBeConfirmedText = "#000000",
				Cancelled = "#FFCDD2",
				CancelledText = "#000000",
				Available = "#FFEBEE"
			},
			new ThemeColorModel(SlotColor.Orange, "Orange")
			{
				Confirmed = "#FF9800",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#FFCC80",
				ToBeConfirmedText = "#000000",
				Cancelled = "#FFE0B2",
				CancelledText = "#000000",
				Available = "#FFF3E0"
			},
			new ThemeColorModel(SlotColor.PinkFuchsia, "Rose fuchsia")
			{
				Confirmed = "#E91E63",
				ConfirmedText = "#FFFFFF",
				ToBeConfirmed = "#F48FB1",
				ToBeConfirmedText = "#000000",
				Cancelled = "#F8BBD0",
				CancelledText = "#000000",
				Available = "#FCE4EC"
			},
			new ThemeColorModel(SlotColor.GreenApple, "Vert Pomme")
			{
				Confirmed = "#8BC34A",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#A5D6A7",
				ToBeConfirmedText = "#000000",
				Cancelled = "#C8E6C9",
				CancelledText = "#000000",
				Available = "#E8F5E9"
			},
			new ThemeColorModel(SlotColor.Cyan, "Cyan")
			{
				Confirmed = "#00BCD4",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#80DEEA",
				ToBeConfirmedText = "#000000",
				Cancelled = "#B2EBF2",
				CancelledText = "#000000",
				Available = "#E0F7FA"
			},
			new ThemeColorModel(SlotColor.Grey, "Gris")
			{
				Confirmed = "#9E9E9E",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#BDBDBD",
				ToBeConfirmedText = "#000000",
				Cancelled = "#E0E0E0",
				CancelledText = "#000000",
				Available = "#EEEEEE"
			},
			new ThemeColorModel(SlotColor.BlueEmerald, "Bleu Émeraude")
			{
				Confirmed = "#607D8B",
				ConfirmedText = "#FFFFFF",
				ToBeConfirmed = "#B0BEC5",
				ToBeConfirmedText = "#000000",
				Cancelled = "#CFD8DC",
				CancelledText = "#000000",
				Available = "#ECEFF1"
			},
			new ThemeColorModel(SlotColor.Blue, "Bleu")
			{
				Confirmed = "#03A9F4",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#81D4FA",
				ToBeConfirmedText = "#000000",
				Cancelled = "#B3E5FC",
				CancelledText = "#000000",
				Available = "#E1F5FE"
			},
			new ThemeColorModel(SlotColor.GreenChartreuse, "Vert Chartreuse")
			{
				Confirmed = "#c2f732",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#d1f963",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#dffb94",
				CancelledText = "#de000000",
				Available = "#e9fcb5"
			},
			new ThemeColorModel(SlotColor.GreenLime, "Vert Citron")
			{
				Confirmed = "#a5e55c",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#bdec88",
				ToBeConfirmedText = "#000000",
				Cancelled = "#cdf1a5",
				CancelledText = "#000000",
				Available = "#def5c3"
			},
			new ThemeColorModel(SlotColor.BlueSea, "Bleu Mers du sud")
			{
				Confirmed = "#8DB7CC",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#b0cddc",
				ToBeConfirmedText = "#000000",
				Cancelled = "#c8dce6",
				CancelledText = "#000000",
				Available = "#dfebf1"
			},
			new ThemeColorModel(SlotColor.BlueSky, "Bleu Céleste")
			{
				Confirmed = "#26c4ec",
				ConfirmedText = "#000000",
				ToBeConfirmed = "#65d5f1",
				ToBeConfirmedText = "#000000",
				Cancelled = "#93e2f6",
				CancelledText = "#000000",
				Available = "#c2effa"
			},
			new ThemeColorModel(SlotColor.BlueDuck, "Canard")
			{
				Confirmed = "#002343",
				ConfirmedText = "#FFFFFF",
				ToBeConfirmed = "#0061ba",
				ToBeConfirmedText = "#FFFFFF",
				Cancelled = "#2195ff",
				CancelledText = "#FFFFFF",
				Available = "#cbe6ff"
			},
			new ThemeColorModel(SlotColor.OrangeSaffron, "Orange Safran")
			{
				Confirmed = "#f3d617",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#f6e158",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#f9ea88",
				CancelledText = "#de000000",
				Available = "#fcf5c9"
			},
			new ThemeColorModel(SlotColor.GreenAlmond, "Vert Amande")
			{
				Confirmed = "#a6c988",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#b8d3a0",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#c9deb7",
				CancelledText = "#de000000",
				Available = "#e3eeda"
			},
			new ThemeColorModel(SlotColor.RedBordeaux, "Rouge Bordeaux")
			{
				Confirmed = "#411411",
				ConfirmedText = "#FFFFFF",
				ToBeConfirmed = "#922d26",
				ToBeConfirmedText = "#FFFFFF",
				Cancelled = "#cd4940",
				CancelledText = "#FFFFFF",
				Available = "#e6a39e"
			},
			new ThemeColorModel(SlotColor.OrangeGrapeFruit, "Pamplemousse")
			{
				Confirmed = "#d6d175",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#e2de9c",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#e9e7b7",
				CancelledText = "#de000000",
				Available = "#f1f0d1"
			},
			new ThemeColorModel(SlotColor.YellowChrome, "Chrome")
			{
				Confirmed = "#ffff05",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#ffff6b",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#ffff9e",
				CancelledText = "#de000000",
				Available = "#ffffd1"
			},
			new ThemeColorModel(SlotColor.Pink, "Rose")
			{
				Confirmed = "#cf9dad",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#e0bfca",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#ebd6dd",
				CancelledText = "#de000000",
				Available = "#f6edf0"
			},
			new ThemeColorModel(SlotColor.PinkCandy, "Rose bonbon")
			{
				Confirmed = "#f9429e",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#fb84c0",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#fca5d1",
				CancelledText = "#de000000",
				Available = "#fed6ea"
			},
			new ThemeColorModel(SlotColor.WhiteCream, "Blanc crème")
			{
				Confirmed = "#fcec97",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#fdf2b8",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#fdf5c9",
				CancelledText = "#de000000",
				Available = "#fefbea"
			},
			new ThemeColorModel(SlotColor.Magenta, "Magenta foncé")
			{
				Confirmed = "#800080",
				ConfirmedText = "#FFFFFF",
				ToBeConfirmed = "#d500d5",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#ff3cff",
				CancelledText = "#de000000",
				Available = "#ffb3ff"
			},
			new ThemeColorModel(SlotColor.Bronze, "Bronze")
			{
				Confirmed = "#a4842c",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#cea946",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#d8bc6f",
				CancelledText = "#de000000",
				Available = "#e7d5a4"
			},
			new ThemeColorModel(SlotColor.Beige, "Beige")
			{
				Confirmed = "#c8ad7f",
				ConfirmedText = "#de000000",
				ToBeConfirmed = "#d7c4a3",
				ToBeConfirmedText = "#de000000",
				Cancelled = "#e2d3ba",
				CancelledText = "#de000000",
				Available = "#ece2d2"
			}
		}.OrderBy(x => x.Name).ToList();
		
		/// <summary>
		/// Looks up a hex string for the requested SlotColor in the caller's dictionary, which need
		/// not come from SlotColorsList, and parses it.
		/// </summary>
		public static Color GetColor(IReadOnlyDictionary<SlotColor, string> dictionary, SlotColor color)
		{
			// Fallback order is the requested color, then SlotColor.Blue, then the dictionary's
			// first entry in enumeration order. For example, asking for Bronze in a dictionary
			// holding only Blue and Red returns the Blue value. An empty dictionary reaches
			// First(), which throws InvalidOperationException.
			if (!dictionary.TryGetValue(color, out var colorHex) && !dictionary.TryGetValue(SlotColor.Blue, out colorHex))
				colorHex = dictionary.First().Value;
			// No further fallback happens here; whatever string was selected is handed straight to
			// Color.FromHex.
			return Color.FromHex(colorHex);
		}
	}
}
