/*
 * Builds one view per ItemsSource item from ItemTemplate and arranges the views in equal-size
 * cells that fill each row before wrapping to the next. Changing the source or the template
 * rebuilds every child. When the source raises collection changes, adds and removes are applied in
 * place, and any other change rebuilds. OnMeasure and LayoutChildren both use GetLayoutData. It
 * measures each visible child with no limits, takes the largest width and height, and derives
 * columns, rows and cell size, caching the result by the offered size. The cache is cleared
 * whenever the layout or a child's measure is invalidated.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace LannoTix.Views.Layout
{
    public class WrapLayout : Xamarin.Forms.Layout<View>
    {
        private INotifyCollectionChanged _observableCollection;

        /// <summary>
        /// Items must be objects the template's ViewCell can bind to; reassigning the property
        /// rebuilds every child.
        /// </summary>
        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set
            {
                if (Equals(ItemsSource, value)) return;
                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set
            {
                if (Equals(ItemTemplate, value)) return;
                SetValue(ItemTemplateProperty, value);
                OnPropertyChanged(nameof(ItemTemplate));
            }
        }

        /// <summary>
        /// Horizontal gap between cells, default 5; the bindable property's change callback
        /// invalidates the layout, which also clears the cache.
        /// </summary>
        public double ColumnSpacing { set
            {
                if(ColumnSpacing == value) return;
                SetValue(ColumnSpacingProperty, value);
                OnPropertyChanged(nameof(ColumnSpacing));
            } get => (double)GetValue(ColumnSpacingProperty);
        }

        /// <summary>
        /// Vertical gap between rows, default 5; like ColumnSpacing, a change invalidates the
        /// layout and clears the cache.
        /// </summary>
        public double RowSpacing { set
            {
                if(RowSpacing == value) return;
                SetValue(RowSpacingProperty, value);
                OnPropertyChanged(nameof(RowSpacing));
            }
            get => (double)GetValue(RowSpacingProperty);
        }

        /// <summary>
        /// A new source is subscribed to before the rebuild; a new template only rebuilds.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(ItemsSource))
            {
                SetObservableHandler();
                ResetItems();
            } else if (propertyName == nameof(ItemTemplate))
            {
                ResetItems();
            }

            base.OnPropertyChanged(propertyName);
        }

        private void SetObservableHandler()
        {
            if (_observableCollection != null)
            {
                _observableCollection.CollectionChanged -= CollectionOnCollectionChanged;
            }

            if (ItemsSource is INotifyCollectionChanged observableCollection)
            {
                _observableCollection = observableCollection;
                _observableCollection.CollectionChanged += CollectionOnCollectionChanged;
            }
            else
            {
                _observableCollection = null;
            }
        }

        private void CollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Inserting at NewStartingIndex keeps Children in the same order as the
                    // source; the template must produce a ViewCell, or the cast throws.
                    var index = e.NewStartingIndex;
                    foreach (var item in e.NewItems)
                    {
                        var cell = (ViewCell) ItemTemplate.CreateContent();
                        Children.Insert(index++, cell.View);
                        // Removal matches views by this context, so each child's BindingContext is
                        // the source item itself.
                        cell.BindingContext = item;
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    ResetItems();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Each removed item is matched by reference to the child bound to it,
                    // regardless of the reported index.
                    foreach (var oldItem in e.OldItems)
                    {
                        var itemToRemove = Children.FirstOrDefault(x => x.BindingContext == oldItem);
                        Children.Remove(itemToRemove);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    ResetItems();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ResetItems();
                    break;
                default:
                    // Any action not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }

            // Adds and removes change the visible child count, so the cached grid is cleared and
            // rebuilt.
            InvalidateLayout();
        }
        
        private void ResetItems()
        {
            Children.Clear();
            // Children are cleared first, so a null or empty source or a missing template leaves
            // the layout empty.
            if(ItemsSource == null || !ItemsSource.Any() || ItemTemplate == null) return;

            foreach (var item in ItemsSource)
            {
                var cell = (ViewCell) ItemTemplate.CreateContent();
                Children.Add(cell.View);
                cell.BindingContext = item;
            }
        }

        /// <summary>
        /// Size is cells plus the gaps between them; for example, 3 columns of 100 with spacing 5
        /// gives 310.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var data = GetLayoutData(widthConstraint, heightConstraint);

            if (data.VisibleChildCount == 0)
                return new SizeRequest();

            return new SizeRequest(
                new Size(
                data.CellSize.Width * data.Columns + ColumnSpacing * (data.Columns - 1),
                data.CellSize.Height * data.Rows + RowSpacing * (data.Rows - 1)));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            LayoutData data = GetLayoutData(width, height);
            if (data.VisibleChildCount == 0)
                return;

            // Fills each row left to right from the layout origin and wraps after Columns visible
            // cells; hidden children take no cell.
            double xChild = x;
            double yChild = y;

            int column = 0;

            foreach (View child in Children)
            {
                if (child.IsVisible)
                {
                    LayoutChildIntoBoundingRegion(child, new Rectangle(new Point(xChild, yChild), data.CellSize));

                    if (++column == data.Columns)
                    {
                        column = 0;
                        xChild = x;
                        yChild += RowSpacing + data.CellSize.Height;
                    }
                    else
                    {
                        xChild += ColumnSpacing + data.CellSize.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Results keyed by the offered width and height, since the same constraints give the same
        /// grid until something is invalidated.
        /// </summary>
        private readonly Dictionary<Size, LayoutData> _layoutDataCache = new Dictionary<Size, LayoutData>();

        private LayoutData GetLayoutData(double width, double height)
        {
            var key = new Size(width, height);
            LayoutData data;

            if (_layoutDataCache.TryGetValue(key, out data))
                return data;

            int visibleChildCount = 0;
            Size maxCellSize = GetMaxSize(ref visibleChildCount);

            data = new LayoutData();

            if (visibleChildCount == 0)
            {
                _layoutDataCache.Add(key, data);
                return data;
            }

            int columns;
            int rows;

            // With unlimited width, every visible child goes in one row.
            if (Double.IsPositiveInfinity(width))
            {
                columns = visibleChildCount;
                rows = 1;
            }
            else
            {
                // Number of cells that fit: width 320, spacing 5 and widest child 100 give 325 /
                // 105 = 3 columns, and 7 children then need (7 + 2) / 3 = 3 rows.
                columns = (int) ((width + ColumnSpacing) / (maxCellSize.Width + ColumnSpacing));
                // At least one column, even when the widest child is wider than the space offered.
                columns = Math.Max(1, columns);
                rows = (visibleChildCount + columns - 1) / columns;
            }

            Size cellSize = new Size();

            if (Double.IsPositiveInfinity(width))
            {
                cellSize.Width = maxCellSize.Width;
            }
            else
            {
                // Cells stretch to fill the width exactly; in the example above, (320 - 10) / 3 is
                // about 103.3.
                cellSize.Width = (width - ColumnSpacing * (columns - 1)) / columns;
            }
            if (Double.IsPositiveInfinity(height))
            {
                cellSize.Height = maxCellSize.Height;
            }
            else
            {
                // With a finite height, the rows share it equally, so cells can be shorter than
                // the children's requested height.
                cellSize.Height = (height - RowSpacing * (rows - 1)) / rows;
            }
            
            data = new LayoutData(visibleChildCount, cellSize, rows, columns);

            _layoutDataCache.Add(key, data);

            return data;
        }

        /// <summary>
        /// Counts visible children through the ref parameter and measures each with unlimited
        /// constraints to find the largest width and height.
        /// </summary>
        private Size GetMaxSize(ref int visibleChildCount)
        {
            Size maxSize = new Size();

            foreach (View child in Children)
            {
                if (child.IsVisible)
                {
                    visibleChildCount++;

                    var childSize = child.Measure(Double.PositiveInfinity, Double.PositiveInfinity);

                    maxSize.Width = Math.Max(maxSize.Width, childSize.Request.Width);
                    maxSize.Height = Math.Max(maxSize.Height, childSize.Request.Height);
                }
            }
            
            return maxSize;
        }

        protected override void InvalidateLayout()
        {
            base.InvalidateLayout();
            // Any layout invalidation, including spacing changes, makes the cached grids stale.
            _layoutDataCache.Clear();
        }

        protected override void OnChildMeasureInvalidated()
        {
            base.OnChildMeasureInvalidated();
            // A child whose size request changes alters the largest cell size, so cached results
            // are dropped.
            _layoutDataCache.Clear();
        }
        
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(propertyName: "ColumnSpacing",
            returnType: typeof(double),
            declaringType: typeof(WrapLayout),
            defaultValue: 5.0,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldvalue, newvalue) => ((WrapLayout)bindable).InvalidateLayout());

        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(propertyName: "RowSpacing",
            returnType: typeof(double),
            declaringType: typeof(WrapLayout),
            defaultValue: 5.0,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldvalue, newvalue) => ((WrapLayout)bindable).InvalidateLayout());

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(WrapLayout));

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<object>), typeof(WrapLayout));
    }
}
