/*
 * Tiles visible children into rows of equal-width cells, each RowHeight tall, with as many columns
 * as MinimumWidth allows and SeperatorSize between cells and rows. OnMeasure reports a size from
 * the same column rule. Hidden children are skipped in both measuring and placement.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace LannoTix.Views.Layout
{
    internal class HomeLayout : Xamarin.Forms.Layout<View>
    {
        private int _seperatorSize = 1;

        private const int MinimumWidth = 140;
        private const int RowHeight = 140;

        public int SeperatorSize
        {
            get => _seperatorSize;
            set
            {
                if (_seperatorSize == value)
                {
                    return;
                }
                _seperatorSize = value;

                // Raises the change for SeperatorSize and invalidates layout, so cells are placed
                // again with the new gap.
                OnPropertyChanged();

                InvalidateLayout();
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var visibleCount = Children.Count(a => a.IsVisible);

            if (visibleCount == 0)
            {
                return;
            }

            // There is at least one column even when width is below MinimumWidth. For width 450:
            // floor(3.21) = 3 columns and 2 separators, so each cell is (450 - 2) / 3 ≈ 149.3
            // wide.
            var columnCount = Math.Max(1, (int)Math.Floor(width / MinimumWidth));
            var seperatorCount = columnCount - 1;

            var itemWidth = (width - (seperatorCount * SeperatorSize)) / columnCount;

            var count = 0;

            var xx = x ;
            var yy = y;

            foreach (var child in Children)
            {
                if (!child.IsVisible)
                {
                    continue;
                }

                LayoutChildIntoBoundingRegion(child, new Rectangle(new Point(xx, yy), new Size(itemWidth, RowHeight)));

                count++;

                // After the last column, the position wraps back to x and moves down one row plus
                // a separator.
                if (columnCount == count)
                {
                    count = 0;
                    xx = x;
                    yy += RowHeight + SeperatorSize; 
                }
                else
                {
                    xx += itemWidth + SeperatorSize;
                }
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var childCount = Children.Count(x => x.IsVisible);

            if (childCount == 0)
            {
                return new SizeRequest(new Size(0, 0));
            }

            var columnCount = double.IsInfinity(widthConstraint) ? childCount : Math.Max(1, (int)Math.Floor(widthConstraint / MinimumWidth));
            var childWidth = double.IsInfinity(widthConstraint) ? MinimumWidth : widthConstraint / columnCount;
           
            // This equals ceil(childCount / columnCount) rows times RowHeight. Width 450 with 7
            // children gives 3 columns and 150 * 7 / 450 ≈ 2.33, so 3 rows and 420; separator
            // space is not included. With infinite width the result is one row of MinimumWidth
            // cells.
            var height = Math.Ceiling(double.IsInfinity(widthConstraint) ? 1 : (childWidth * childCount) / widthConstraint) * RowHeight;

            var requestWidth = double.IsInfinity(widthConstraint) ? childCount * MinimumWidth : widthConstraint;

            return new SizeRequest(new Size(requestWidth, height));
        }
    }
}
