/*
 * A horizontal strip of 60×60 day cells that scrolls by pan, fling or animation and reuses a fixed
 * pool of DateInfoView children. Pan input builds up a scroll offset, and LayoutChildren turns
 * that offset into the first visible date, counted from today. For each visible cell it gives a
 * pooled view a DateInfo from ItemsSource, or a new DateInfo when the source has none for that
 * date. When the visible range moves past the loaded dates, it raises UpdateDateInfoRequest for a
 * 30-day batch. Taps map an x position back to a date and raise DateSelected. The pool is built by
 * ResetItems on the first CurrentDate notification or by ReDraw, so nothing is laid out before one
 * of these runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LannoTix.Models.Ui;
using LannoTix.Views.Utils;
using LannoTix.Views.Xaml.UserControls;
using Xamarin.Forms;

namespace LannoTix.Views.Layout
{
    public class SwipeDateLayout : Xamarin.Forms.Layout<View>
    {
        private const int ViewHeight = 60;
        /// <summary>
        /// Width of one day cell; every conversion between offset and day count divides or
        /// multiplies by it.
        /// </summary>
        private const int ChildWidth = 60;
        /// <summary>
        /// Committed scroll distance. A positive value shifts the strip right, showing earlier
        /// dates: an offset of 120 puts today-2 in the leftmost cell.
        /// </summary>
        private double _offset;
        /// <summary>
        /// TotalX of the pan in progress, added to _offset only when the pan completes.
        /// </summary>
        private double _currentOffset;
        /// <summary>
        /// TotalX from the previous Running update, kept so the fling speed can be taken from the
        /// last frame delta.
        /// </summary>
        private double _previousOffset;
        private double _width;

        // Bounds of loaded events
        private DateTime _startDate;
        /// <summary>
        /// Earliest and latest DateTime present in ItemsSource, recomputed by SetDateBounds.
        /// </summary>
        private DateTime _endDate;

        // The last requested dates
        private DateTime _lastMinDateRequest;
        /// <summary>
        /// Edges of the ranges already requested; a new request is raised only when the visible
        /// range passes them, so layout passes don't repeat the same request.
        /// </summary>
        private DateTime _lastMaxDateRequest;

        // The selected date
        private DateTime _selectedDate;

        // This prevent selectDateInfo setter to get triggered due to default binding value
        private bool _isInitialized;

        private DateInfo _selectedDateInfo;

        // Observable we hook to (if any), to get its CollectionChanged event
        private INotifyCollectionChanged _observableCollection;

        public delegate void DateSelectedHandler(DateTime date);

        public delegate void UpdateDateInfoRequestHandler(DateTime startdate, DateTime endDate);

        public DateInfo SelectedDateInfo
        {
            get => _selectedDateInfo;
            // When given a non-null value, this also moves _selectedDate to that value's date.
            // Setting null leaves _selectedDate as it was.
            private set
            {
                if (Equals(_selectedDateInfo, value))
                {
                    return;
                }

                _selectedDateInfo = value;
                OnPropertyChanged(nameof(SelectedDateInfo));

                if (value != null)
                {
                    _selectedDate = value.DateTime;
                }
            }
        }

        public event DateSelectedHandler DateSelected;

        public event UpdateDateInfoRequestHandler UpdateDateInfoRequest;

        public SwipeDateLayout()
        {
            // We have to clip the size to handle gestures events outside its bounds because hit events are based on 
            // actual item position. Otherwise an item may hit events outside its actual bounds while it is clipped 
            // because it hasn't been layout out again yet due to its new parent.
            IsClippedToBounds = true;

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += PanGestureRecognizerOnPanUpdated;
            GestureRecognizers.Add(panGesture);

            var locatedTappedGesture = new LocatedTappedGestureRecognizer();
            locatedTappedGesture.Tapped += LocatedTappedRecognizerOnTapped;
            GestureRecognizers.Add(locatedTappedGesture);
        }

        public void AnimateScroll()
        {
            // x runs from 0 to 1 over one second. Each frame adds (0.5 - x) * 5, which is +2.5 at
            // the start and -2.5 at the end, so the strip nudges right and then back.
            var animation = new Animation(x =>
            {
                _offset = _offset + (0.5 - x) * 5;
                InvalidateLayout();
            });
            animation.Commit(this, "drawGraph", 16, 1000, Easing.SinInOut);
        }

        // <summary>
        // Force redraw the entire layout
        // </summary>
        public void ReDraw()
        {
            ResetItems();
        }

        /// <summary>
        /// Recomputes the bounds without resetting the request markers, so ranges that were already
        /// requested are not asked for again.
        /// </summary>
        private void ItemSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetDateBounds(false);
            InvalidateLayout();
        }

        private void PanGestureRecognizerOnPanUpdated(object sender, PanUpdatedEventArgs panUpdatedEventArgs)
        {
            // On completion the live offset is committed, and a decaying fling is started from the
            // last frame delta. Example: the last two TotalX values were 110 and 120, so speed is
            // 10, and each frame adds (1 - x) * 10 until x reaches 1.
            if (panUpdatedEventArgs.StatusType == GestureStatus.Completed)
            {
                _offset += _currentOffset;
                var speed = _currentOffset - _previousOffset;
                // The fling direction follows the overall pan direction, not the sign of the last
                // delta.
                int direction = _currentOffset > 0 ? 1 : -1;
                speed = direction * Math.Abs(speed);
                // Cleared so that LayoutChildren does not count the committed pan twice.
                _currentOffset = 0;
                _previousOffset = 0;
                InvalidateLayout();

                var animation = new Animation(x =>
                {
                    _offset = _offset + (1 - x) * speed;
                    InvalidateLayout();
                });
                animation.Commit(this, "drawGraph", 16, 1000, Easing.SinOut);
            }
            else if (panUpdatedEventArgs.StatusType == GestureStatus.Running)
            {
                _previousOffset = _currentOffset;
                _currentOffset = panUpdatedEventArgs.TotalX;
                InvalidateLayout();
            }
        }

        private void LocatedTappedRecognizerOnTapped(float xPosition, float yPosition)
        {
            // id = (-px + y)/w
            var id = (int)Math.Floor(((-(_offset + _currentOffset)) + xPosition) / ChildWidth);
            var date = (DateTime.Now.Date).AddDays(id);

            // Selection is updated before the event fires, so handlers already see the new
            // SelectedDateInfo.
            SetSelectedItem(date);
            DateSelected?.Invoke(date);
        }

        /// <summary>
        /// Clears the old flag and then marks the visible view whose DateInfo has exactly this
        /// DateTime. If no view matches, SelectedDateInfo keeps the old, now unselected, instance.
        /// </summary>
        private void SetSelectedItem(DateTime selectedDate)
        {
            if (SelectedDateInfo != null)
            {
                SelectedDateInfo.IsSelected = false;
            }

            foreach (var view in Children)
            {
                if (view.IsVisible && view is DateInfoView dateInfoView && dateInfoView.DateInfo != null
                                   && dateInfoView.DateInfo.DateTime == selectedDate)
                {
                    dateInfoView.DateInfo.IsSelected = true;
                    SelectedDateInfo = dateInfoView.DateInfo;
                }
            }
        }

        #region Binding Properties

        public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create(nameof(CurrentDate),
            typeof(DateTime?), typeof(SwipeDateLayout), default(DateTime), BindingMode.TwoWay);

        /// <summary>
        /// Equal values are ignored. A real change notifies twice, once through SetValue and once
        /// explicitly; the second pass stops at the _selectedDate check in OnPropertyChanged.
        /// </summary>
        public DateTime CurrentDate
        {
            get => (DateTime)GetValue(CurrentDateProperty);
            set
            {
                if (DateTime.Equals(CurrentDate, value))
                {
                    return;
                }

                SetValue(CurrentDateProperty, value);
                OnPropertyChanged(nameof(CurrentDate));
            }
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable<DateInfo>), typeof(SwipeDateLayout), null, BindingMode.TwoWay);

        public IEnumerable<DateInfo> ItemsSource
        {
            get => (IEnumerable<DateInfo>)GetValue(ItemsSourceProperty);
            set
            {
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        #endregion

        /// <summary>
        /// Reacts to CurrentDate by building the pool the first time and scrolling on later
        /// changes. Reacts to ItemsSource by re-hooking collection notifications.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(CurrentDate))
            {
                // At first initialization we reset items
                if (!_isInitialized)
                {
                    _isInitialized = true;
                    _selectedDate = CurrentDate.Date;
                    ResetItems();
                    return;
                }
                else
                {
                    // If the selected date hasn't changed, exit
                    if (_selectedDate == CurrentDate.Date)
                    {
                        return;
                    }

                    // Dispose the SelectedDateInfo var
                    if (SelectedDateInfo != null)
                    {
                        // Cleared so that SetDateInfo takes the DateInfo for the new date as
                        // SelectedDateInfo on the next layout.
                        SelectedDateInfo.IsSelected = false;
                        SelectedDateInfo = null;
                    }

                    _selectedDate = CurrentDate.Date;

                    // Adjust the _offset from the actual date
                    var diffDaysFromToday = (DateTime.Now.Date - CurrentDate.Date).Days;
                    // Makes CurrentDate the leftmost cell. Example: for three days ago the offset
                    // becomes 180, so the layout's day index is 3.
                    _offset = diffDaysFromToday * ChildWidth;
                    InvalidateLayout();
                }
            }
            else if (propertyName == nameof(ItemsSource))
            {
                // Register ItemSource changes
                SetObservableHandler();
                // The new source also resets the date bounds and request markers through
                // SetObservableHandler.
                InvalidateLayout();
            }

            base.OnPropertyChanged(propertyName);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Takes the whole width it is offered and a fixed height.
            var desiredSize = new Size(widthConstraint, ViewHeight);
            return new SizeRequest(desiredSize);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _width = width;
            var offsetTotal = _offset + _currentOffset;
            // Center around current date
            var currentDayIndex = (int)Math.Ceiling(offsetTotal / ChildWidth);
            var currentDate = (DateTime.Now.Date).AddDays(-currentDayIndex);
            // Default to normal date if unable to select it correctly (first call of the app)
            currentDate = currentDate == default(DateTime) ? (DateTime.Now.Date) : currentDate;
            var modOffset = NegMod(offsetTotal, ChildWidth);

            var existingChildrenCount = Children.Count;

            // If we pass the lower bound, request a batch of dates
            if (currentDate <= _startDate && currentDate < _lastMinDateRequest)
            {
                _lastMinDateRequest = currentDate.AddDays(-30);
                UpdateDateInfoRequest?.Invoke(currentDate.AddDays(-30), currentDate);
            }

            // One cell per whole 60 units plus two for partial cells at both edges. For example, a
            // width of 400 gives 6 + 2 = 8.
            var visibleViewsCount = (int)width / ChildWidth + 2;
            // Together with the Mod below, this gives each date the slot (its days from today) mod
            // visibleViewsCount. With 8 slots, today+3 always uses slot 3, so a view keeps its
            // date while it stays visible.
            var firstBlockItemShift = visibleViewsCount - Mod(currentDayIndex, visibleViewsCount);
            for (var i = 0; i < visibleViewsCount; i++)
            {
                // Invert the start of each block of dateInfoViews so that every dateInfoView has a different dateInfoView
                // type
                var id = Mod(firstBlockItemShift + i, visibleViewsCount);
                // Does the Dateinfo exists in viewList?
                if (id >= existingChildrenCount)
                {
                    continue;
                }

                var child = Children[id];
                if (!child.IsVisible || !(child is DateInfoView dateInfoView))
                {
                    continue;
                }

                SetDateInfo(dateInfoView, currentDate);

                LayoutChildIntoBoundingRegion(child,
                    new Rectangle(new Point(modOffset + i * ChildWidth, 0),
                        new Size(ChildWidth, ViewHeight)));
                currentDate = currentDate.AddDays(1);
            }

            // If we hit the bound dates data, request a batch of dates
            if (_endDate != default(DateTime) && currentDate < _endDate ||
                currentDate <= _lastMaxDateRequest)
            {
                return;
            }

            _lastMaxDateRequest = currentDate.AddDays(30);
            UpdateDateInfoRequest?.Invoke(currentDate, currentDate.AddDays(30));
        }

        /// <summary>
        /// Fast path: if the view already shows this date with IsFromViewModel set, only selection
        /// is reapplied. Otherwise ItemsSource is searched in order, and a new DateInfo is made if
        /// nothing matches.
        /// </summary>
        private void SetDateInfo(DateInfoView dateInfoView, DateTime currentDate)
        {
            if (dateInfoView.DateInfo.DateTime == currentDate && dateInfoView.DateInfo.IsFromViewModel)
            {
                if (_selectedDate == currentDate)
                {
                    if (SelectedDateInfo == null)
                    {
                        SelectedDateInfo = dateInfoView.DateInfo;
                    }

                    dateInfoView.DateInfo.IsSelected = true;
                }

                return;
            }

            // Find if the dateInfo is in the datasource
            var dateInfo = ItemsSource?.FirstOrDefault(m => m.DateTime == currentDate);

            var foundDateInfo = dateInfo ?? new DateInfo(currentDate, false);

            if (_selectedDate == currentDate)
            {
                foundDateInfo.IsSelected = true;
                SelectedDateInfo = foundDateInfo;
            }

            dateInfoView.SetDateInfo(foundDateInfo, ChildWidth);
        }

        /// <summary>
        /// Creates floor((App.MaxWidth + 120) / 60) + 1 views. For MaxWidth 400 that is 9, one more
        /// than the 8 slots a width of 400 needs. Each view starts with a default DateTime and gets
        /// a real date at layout.
        /// </summary>
        private void ResetItems()
        {
            Children.Clear();
            var currentDate = new DateTime();
            for (var i = 0; i <= App.MaxWidth + ChildWidth * 2; i += ChildWidth)
            {
                Children.Add(new DateInfoView(new DateInfo(currentDate, false)));
            }
        }

        #region Helpers

        /// <summary>
        /// Remainder in [0, m), so negative day indexes still give valid slots: Mod(-3, 8) = 5.
        /// </summary>
        private int Mod(int x, int m)
        {
            var r = x % m;
            return r >= 0 ? r : r + m;
        }

        /// <summary>
        /// Remainder in (-m, 0], which keeps the first cell at or left of x=0: NegMod(90, 60) =
        /// -30, and NegMod(120, 60) = 0.
        /// </summary>
        private double NegMod(double x, double m)
        {
            var r = x % m;
            return r <= 0 ? r : r - m;
        }

        /// <summary>
        /// Resets the bounds and request markers, then moves the CollectionChanged subscription
        /// from the old source to the new one. A source that isn't observable is not tracked.
        /// </summary>
        private void SetObservableHandler()
        {
            SetDateBounds(true);

            if (_observableCollection != null)
            {
                _observableCollection.CollectionChanged -= ItemSourceCollectionChanged;
            }

            if (ItemsSource is INotifyCollectionChanged observable)
            {
                _observableCollection = observable;
                _observableCollection.CollectionChanged += ItemSourceCollectionChanged;
            }
            else
            {
                _observableCollection = null;
            }
        }

        /// <summary>
        /// A null source leaves the bounds unchanged, and an empty one sets both bounds to
        /// CurrentDate. With reset set, the request markers also go back to CurrentDate, so the
        /// next layout can request in either direction.
        /// </summary>
        private void SetDateBounds(bool reset)
        {
            if (ItemsSource == null)
            {
                return;
            }

            if (reset)
            {
                _lastMinDateRequest = CurrentDate;
                _lastMaxDateRequest = CurrentDate;
            }

            if (ItemsSource.Any())
            {
                _startDate = ItemsSource.Min(x => x.DateTime);
                _endDate = ItemsSource.Max(x => x.DateTime);
            }
            else
            {
                _startDate = CurrentDate;
                _endDate = CurrentDate;
            }
        }

        #endregion
    }
}
