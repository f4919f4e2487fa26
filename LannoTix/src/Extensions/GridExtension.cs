/*
 * Helpers that append row and column definitions to a Xamarin.Forms Grid. Every call only adds
 * definitions; existing ones are never replaced or cleared.
 */
using Xamarin.Forms;

namespace LannoTix.Extensions
{
    public static class GridExtension
    {
		/// <summary>
		/// Adds nb rows of size 1 in the given unit, Auto by default; nb of zero or less adds
		/// nothing.
		/// </summary>
		public static void AddRows(this Grid grid, int nb,
			GridUnitType gridUnitType = GridUnitType.Auto)
		{
			for (var i = 0; i < nb; i++)
			{
				grid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, gridUnitType)});
			}
		}

		public static void AddColumns(this Grid grid, int nb,
			GridUnitType gridUnitType = GridUnitType.Star)
		{
			for (var i = 0; i < nb; i++)
			{
				grid.ColumnDefinitions.Add(new ColumnDefinition{Width = new GridLength(1, gridUnitType)});
			}
		}
		public static void AddRow(this Grid grid, double value, GridUnitType unit = GridUnitType.Absolute) {
			grid.RowDefinitions.Add(new RowDefinition{Height = new GridLength(value,unit)});
		}

		/// <summary>
		/// A single Auto-sized column; the width of 1 is ignored by Auto sizing.
		/// </summary>
		public static void AddColumn(this Grid grid) => grid.AddColumn(1, GridUnitType.Auto);

		public static void AddColumn(this Grid grid, double width, GridUnitType unit = GridUnitType.Absolute) {
			grid.ColumnDefinitions.Add(new ColumnDefinition{Width = new GridLength(width, unit)});
		}
	}
}
