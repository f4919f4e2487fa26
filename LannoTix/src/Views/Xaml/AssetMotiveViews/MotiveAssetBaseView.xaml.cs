/*
 * A stack layout base that holds two bindable lists of color labels, assets and motives, and draws
 * each list into its own grid, which a subclass supplies. The subclass calls SetPanels with both
 * grids, and that fills them from the current values. After that, a change to either property
 * rebuilds only its own grid. A rebuild clears the grid, then adds one view per item from
 * CreateItem or a single placeholder from CreateNoItem.
 */
using System.Collections.Generic;
using System.Linq;
using LannoTix.ViewModels;
using LannoTix.Views.Layout;
using Xamarin.Forms;

namespace LannoTix.Views.Xaml.AssetMotiveViews
{
    public abstract class MotiveAssetBaseView : StackLayout
    {
        #region Properties
        public static readonly BindableProperty AssetsProperty =
            BindableProperty.Create(nameof(Assets), typeof(IEnumerable<ColorLabelViewModel>), typeof(MotiveAssetBaseView), null,
            BindingMode.OneWay);
        public static readonly BindableProperty MotivesProperty =
            BindableProperty.Create(nameof(Motives), typeof(IEnumerable<ColorLabelViewModel>), typeof(MotiveAssetBaseView), null,
            BindingMode.OneWay);

        public IEnumerable<ColorLabelViewModel> Assets
        {
            get => (IEnumerable<ColorLabelViewModel>)GetValue(AssetsProperty);
            set
            {
                // Equals compares references unless the collection type overrides it, so mutating
                // the same collection and assigning it again does not rebuild.
                if (Equals(Assets, value))
                    return;

                SetValue(AssetsProperty, value);
                OnPropertyChanged();
            }
        }
        public IEnumerable<ColorLabelViewModel> Motives
        {
            get => (IEnumerable<ColorLabelViewModel>)GetValue(MotivesProperty);
            set
            {
                if (Equals(Motives, value))
                    return;

                SetValue(MotivesProperty, value);
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Both grids are null until SetPanels runs, and AddItems uses them directly, so SetPanels
        /// must come before any change to Assets or Motives.
        /// </summary>
        private GridCollection _motivesGrid, _assetsGrid;

        #region View Modifier
        /// <summary>
        /// The motives grid comes first in the parameter list.
        /// </summary>
        protected void SetPanels(GridCollection motivesGrid, GridCollection assetsGrid)
        {
            _assetsGrid = assetsGrid;
            _motivesGrid = motivesGrid;

            AddItems(Assets, _assetsGrid);
            AddItems(Motives, _motivesGrid);
        }


        protected abstract View CreateItem(GridCollection grid, ColorLabelViewModel item, int i);
        protected abstract View CreateNoItem();
        #endregion

        #region CallBack

        /// <summary>
        /// Only the two list property names trigger a rebuild, and every change still reaches the
        /// base class.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            switch (propertyName)
            {
                case nameof(Assets):
                    BuildAssets();
                    break;
                case nameof(Motives):
                    BuildMotives();
                    break;
            }
            base.OnPropertyChanged(propertyName);
        }


        private void BuildAssets()
        {
            AddItems(Assets, _assetsGrid);
        }

        private void BuildMotives()
        {
            AddItems(Motives, _motivesGrid);
        }
        #endregion

        #region Tools

        private void AddItems(IEnumerable<ColorLabelViewModel> items, GridCollection grid)
        {
            grid.Children.Clear();
            // Clearing the row definitions too stops stale rows left over from a longer previous
            // list.
            grid.RowDefinitions.Clear();
            var i = 0;
            if (items is null || !items.Any())
            {
                var noItemView = CreateNoItem();
                // The placeholder spans two columns of the grid.
                Grid.SetColumnSpan(noItemView, 2);
                grid.Children.Add(noItemView);
            }
            else
            {
                List<View> views = new List<View>();
                foreach (var item in items)
                {
                    // i is the item's zero-based position, so the third item gets 2.
                    var view = CreateItem(grid, item, i);
                    views.Add(view);
                    i++;
                }

                grid.AddRange(views, true);
            }
        }

        #endregion
    }
}
