/*
 * Lays out two grids of colored labels, one per item of motives or assets, by overriding the item
 * and empty-placeholder hooks of MotiveAssetBaseView; items with booking conflicts are drawn in
 * red.
 */
using System.Runtime.CompilerServices;
using LannoTix.ViewModels;
using LannoTix.Views.Layout;
using LannoTix.Views.UserControls;
using Mobile.Core.Views;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.AssetMotiveViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotivesAssetsView : MotiveAssetBaseView
    {
        public MotivesAssetsView()
        {
            InitializeComponent();

            // The grids exist only after InitializeComponent has loaded the XAML, so they are
            // handed to the base view afterwards.
            SetPanels(MotivesGrid, AssetsGrid);
        }
        protected override View CreateItem(GridCollection grid, ColorLabelViewModel item, int i)
        {
            // Each item adds its own auto-height row, so index i should name the row just added.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var colorLabel = new ColorLabel { Color = item.Color, Text = item.Text, BindingContext = item };

            if (item.BookingConflicts)
            {
                // Confirmed conflicts get the darker red and bold text; other conflicts get the
                // lighter red.
                if (item.IsConflictedConfirmed)
                {
                    colorLabel.TextColor = MaterialColorEnum.Red900.EnumToColor();
                    colorLabel.FontAttributes = FontAttributes.Bold;
                }
                else
                    colorLabel.TextColor = MaterialColorEnum.Red600.EnumToColor();

                // The count suffix appears only above one, so a ConflictsCount of 3 appends "
                // (x3)".
                if (item.ConflictsCount > 1)
                    colorLabel.Text += $" (x{item.ConflictsCount})";
            }

            Grid.SetRow(colorLabel, i);
            return colorLabel;
        }

        protected override View CreateNoItem()
        {
            return new Label { Text = "Aucun élément.", TextColor = Theme.NoInfoColor, FontAttributes = FontAttributes.Italic };
        }
    }
}
