/*
 * Lays out a horizontal strip of day cells, 60 units tall, drawn from a fixed pool of DateInfoView
 * children that are reused rather than recreated as the dates move. A pan gesture drives _offset.
 * On release, the strip either springs back or animates a whole page of days while CurrentDate
 * moves and DateSelected fires. A tap turns its x position into a day. LayoutChildren places eight
 * children from _startWeek shifted by the offset, and gives each one its date, selection state and
 * holiday flag for the region chosen at construction. OnPropertyChanged keeps _startWeek and the
 * cell width in step with CurrentDate, NbDays and Width. The first CurrentDate change builds the
 * child pool, so it must happen before any layout pass indexes Children.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using LannoTix.Models.Ui;
using LannoTix.Views.Xaml.UserControls;
using Mobile.Core.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LannoTix.Views.Layout
{
    public class SwipeWeekLayout : Xamarin.Forms.Layout<View>
    {
        /// <summary>
        /// Height of the strip and of every cell; it also seeds _childWidth until a real width is
        /// known.
        /// </summary>
        private const int ViewHeight = 60;
        /// <summary>
        /// Horizontal displacement in pixels from the pan or an animation; a positive value means
        /// dragged right, which brings earlier days into view.
        /// </summary>
        private double _offset;
        /// <summary>
        /// Changes by one per completed swipe and is added into the child index in LayoutChildren,
        /// so a date stays on the same pooled view after the offset resets.
        /// </summary>
        private int _weekShift;
        /// <summary>
        /// Date shown at the left edge when _offset is zero; it is left unchanged while a swipe
        /// animation runs so the strip does not jump mid-animation.
        /// </summary>
        private DateTime _startWeek;
        private bool _isInitialized;
        private bool _isAnimationRunning;
        private INotifyCollectionChanged _observableCollection;
        /// <summary>
        /// Date part of CurrentDate, used for the selection comparison and by the CurrentDate
        /// setter's equality check.
        /// </summary>
        private DateTime _currentDate;
        private readonly HolidayRegion _region;
        
        public event DateSelectedHandler DateSelected;
        public DateTime CurrentDate
        {
            get
            {
                return (DateTime)GetValue(CurrentDateProperty);
            }
            set
            {
                // Compares with the cached date part, so a value that carries a time of day never
                // counts as unchanged.
                if (Equals(_currentDate, value)) return;
                SetValue(CurrentDateProperty, value);
                OnPropertyChanged(nameof(CurrentDate));
            }
        }

        public IEnumerable<DateInfo> ItemsSource
        {
            get { return (IEnumerable<DateInfo>)GetValue(ItemsSourceProperty); }
            set
            {
                if (Equals(ItemsSource, value)) return;
                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        public int NbDays
        {
            get => (int) GetValue(NbDaysProperty);
            set
            {
                if(NbDays == value) return;
                SetValue(NbDaysProperty, value);
                OnPropertyChanged(nameof(NbDays));
            }
        }

        public SwipeWeekLayout()
        {
            IsClippedToBounds = true;
            // Width is still zero here, so the NbDays notification moves _startWeek but
            // SetChildWidth returns false and nothing is laid out.
            NbDays = 7;

            var panGestureRecognizer = new PanGestureRecognizer();
            panGestureRecognizer.PanUpdated += PanGestureRecognizerOnPanUpdated;
            GestureRecognizers.Add(panGestureRecognizer);

            var locatedTappedRecognizer = new Utils.LocatedTappedGestureRecognizer();
            locatedTappedRecognizer.Tapped += LocatedTappedRecognizerOnTapped;
            GestureRecognizers.Add(locatedTappedRecognizer);

            // The holiday region is fixed once per instance; later changes to the office physician
            // are not picked up.
            var officePhysician = UserSettings.Current.OfficePhysicians?.GetCurrent();
            // Falls back to HolidayRegion.France when no current office physician is set.
            _region = officePhysician != null ? HolidaysHelper.GetRegions(officePhysician.CountryEnum, officePhysician.Zipcode) : HolidayRegion.France;
        }

        /// <summary>
        /// Width of one day cell; it is a divisor in LayoutChildren and in tap handling, so it must
        /// stay non-zero.
        /// </summary>
        private double _childWidth = ViewHeight; // initial default

        /// <summary>
        /// Pans shorter than this many units spring back instead of changing the date.
        /// </summary>
        private const int SwipeThreshold = 40;
        /// <summary>
        /// Holidays for the eight days starting at _lastStartDate, re-queried only when that start
        /// date changes.
        /// </summary>
        private IEnumerable<Holiday> _lastHolidays = Enumerable.Empty<Holiday>();
        private DateTime _lastStartDate;

        /// <summary>
        /// Each tick adds (0.5 - x) * 5, so the strip drifts right during the first half and back
        /// during the second, ending near where it started; it shares the "drawGraph" handle with
        /// the pan animations.
        /// </summary>
        public void AnimateScroll()
        {
            new Animation(x =>
            {
                
                _offset += (0.5-x) * 5;
                InvalidateLayout();

            }, 0, 1).Commit(this, "drawGraph", 16, 1000, Easing.SinInOut);
        }

        public void ReDraw()
        {
            ResetItems();
        }

        private void ItemSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateLayout();
        }

        private void PanGestureRecognizerOnPanUpdated(object sender, PanUpdatedEventArgs panUpdatedEventArgs)
        {
            switch (panUpdatedEventArgs.StatusType)
            {
                case GestureStatus.Completed:
                    // Spring-back: multiplying by 1 - x on every tick shrinks the remaining offset
                    // and reaches exactly zero at x = 1.
                    if (Math.Abs(_offset) < SwipeThreshold)
                    {
                        var anim = new Animation(x =>
                        {
                            _offset *= 1-x;
                            InvalidateLayout();
                        }, 0, 1);

                        anim.Commit(this, "drawGraph", 16, 300, Easing.SinOut);
                        return;
                    }

                    // Dragging right (positive offset) moves back in time, which is why the date
                    // change below uses -direction.
                    var direction = _offset > 0 ? 1 : -1;

                    var initialOffset = _offset;

                    var nbDayToSwipe = DayNumberToSwipe();
                    // Distance still to travel. For example, 7 days, 50 px cells and an offset of
                    // 80 give 350 - 80 = 270, so the offset animates from 80 to a full page of
                    // 350.
                    var speed = (direction*nbDayToSwipe *_childWidth) - initialOffset;
                    // Set before SetDate so that OnPropertyChanged keeps the old _startWeek, and
                    // the running offset alone carries the strip to the new page.
                    _isAnimationRunning = true;

                    var currentDate = CurrentDate.AddDays(-direction * nbDayToSwipe);
                    SetDate(currentDate);

                    InvalidateLayout();

                    var animInit = new Animation(x =>
                    {
                        _offset = (initialOffset + x*speed);
                        InvalidateLayout();

                    }, 0, 1);
                    // Completion callback. With a 7-day page, the new _startWeek with offset 0
                    // shows the same dates as the old start with offset 350. Adding one to
                    // _weekShift keeps the child index the same, because -7 and +1 are equal
                    // modulo 8.
                    animInit.Commit(this, "drawGraph", 16, 300, Easing.SinOut, (d, b) =>
                    {
                        _isAnimationRunning = false;
                        _startWeek = GetStartOfWeek();
                        _offset = 0;
                        _weekShift += direction;
                    });

                    break;
               
                case GestureStatus.Started:
                    // A new pan during a swipe animation stops it and jumps straight to the target
                    // page's start with no offset.
                    if (_isAnimationRunning)
                    {
                        this.AbortAnimation("drawGraph");
                        _isAnimationRunning = false;
                        _startWeek = GetStartOfWeek();
                        _offset = 0;
                    }
                    
                    InvalidateLayout();
                    break;
                case GestureStatus.Running:

                    // TotalX counts from the start of the gesture, so the offset is replaced
                    // rather than accumulated.
                    _offset = panUpdatedEventArgs.TotalX;
                    InvalidateLayout();
                    break;
            }
        }

        /// <summary>
        /// With 2 to 4 days, the strip starts at the current date; otherwise it starts on the
        /// Monday of the current week.
        /// </summary>
        private DateTime GetStartOfWeek()
        {
           return NbDays is > 1 and < 5
                ? CurrentDate.Date
                : CurrentDate.StartOfWeek(DayOfWeek.Monday);
        }

        /// <summary>
        /// Pages move by NbDays when it is 2 to 4, and by a full week in every other case.
        /// </summary>
        private int DayNumberToSwipe()
        {
            return NbDays is > 1 and < 5 ? NbDays : 7;
        }

        /// <summary>
        /// Cells across the width: 1 or fewer gives 7, so NbDays 3 gives 3 cells and NbDays 10
        /// gives 7.
        /// </summary>
        private int DayNumberToDisplay()
        {
            if (NbDays <= 1) return 7;

            return Math.Min(7, NbDays);
        }

        /// <summary>
        /// Turns a tap into whole cells from _startWeek. With 50 px cells, a tap at x = 120 gives
        /// floor(2.4) = 2, which is two days after the start. _offset is not taken into account.
        /// </summary>
        private void LocatedTappedRecognizerOnTapped(float xPosition, float yPosition)
        {
            var nbDays = (int)Math.Floor(xPosition /_childWidth);

            var date = _startWeek.AddDays(nbDays);

            SetDate(date);
        }

        private void SetDate(DateTime date)
        {
            CurrentDate = date;
            DateSelected?.Invoke(CurrentDate);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            switch (propertyName)
            {
                case nameof(CurrentDate):
                    
                    // During a swipe, _startWeek is moved only by the animation's completion
                    // callback.
                    if(!_isAnimationRunning)
                        _startWeek = GetStartOfWeek();

                    _currentDate = CurrentDate.Date;

                    // The first date change creates the child pool and returns without
                    // invalidating the layout.
                    if (!_isInitialized)
                    {
                        _isInitialized = true;
                        ResetItems();
                        return;
                    }

                    InvalidateLayout();
                    break;

                case nameof(ItemsSource):
                    SetObservableHandler();

                    InvalidateLayout();
                    break;

                // Width is a bindable property too, so a resize arrives here and can change the
                // cell width.
                case nameof(Width):
                case nameof(NbDays):
                    if (!_isAnimationRunning)
                        _startWeek = GetStartOfWeek();

                    if (SetChildWidth())
                    {
                        InvalidateLayout();
                    }
                    break;

            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Returns whether the cell width changed. It skips a zero width or zero days and ignores
        /// changes under 1 px to avoid needless re-layout; for example, 350 / 7 gives 50.
        /// </summary>
        private bool SetChildWidth()
        {
            if (Width <= 0 || NbDays == 0)
                return false;

            var newChildWidth = Width / DayNumberToDisplay();

            if (Math.Abs(_childWidth - newChildWidth) < 1)
                return false;

            _childWidth = newChildWidth;

            return true;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Always takes the full offered width and the fixed 60 height.
            return new SizeRequest(new Size(widthConstraint, ViewHeight));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Number of whole cells the strip has scrolled past, used to start laying out earlier
            // or later days. With 50 px cells, an offset of 80 gives -ceil(1.6) = -2, and an
            // offset of -80 gives -ceil(-1.6) = 1.
            var offsetStart = (int)-Math.Ceiling(_offset / _childWidth);

            var startDate = _startWeek.AddDays(offsetStart);

            if (_lastStartDate != startDate)
            {
                _lastStartDate = startDate;
                _lastHolidays = HolidaysHelper.NextHolidays(_region, startDate, startDate.AddDays(8));
            }

            // X of the first laid-out cell; for example, -2 * 50 + 80 = -20 puts it partly past
            // the left edge.
            var vayOffset = (offsetStart * _childWidth) + _offset;

            // Eight cells cover up to seven visible days plus the partial cell uncovered while
            // dragging; Mod 8 only ever uses the first eight children of the pool.
            for (var index = 0; index < 8; index++)
            {
                var indexChild = Mod(index + offsetStart + _weekShift, 8);

                var child = Children[indexChild];
                // A child that is hidden or not a DateInfoView is skipped, so its day is left
                // blank.
                if (!child.IsVisible) continue;
                if (!(child is DateInfoView dof)) continue;

                var currentDate = startDate.AddDays(index);
                var isHolday = _lastHolidays.Any(a => a.Date == currentDate);
               
                var x1 = vayOffset + (index * _childWidth);

                SetDateInfo(dof, currentDate, isHolday);

                LayoutChildIntoBoundingRegion(child, new Rectangle(new Point(x1, 0), new Size(_childWidth, ViewHeight)));
            }
        }
        
        /// <summary>
        /// If the view already shows this date from view-model data, only its selection and day
        /// name are refreshed. Otherwise the matching ItemsSource entry, or a new placeholder, is
        /// given the selection and holiday flags and assigned.
        /// </summary>
        private void SetDateInfo(DateInfoView dateInfoView, DateTime date, bool isHoliday)
        {
            if (dateInfoView.DateInfo.DateTime == date && dateInfoView.DateInfo.IsFromViewModel)
            {
                dateInfoView.DateInfo.IsSelected = _currentDate == date;

                dateInfoView.SetDayName(dateInfoView.DateInfo, _childWidth);

                return;

            };

            // Linear scan of ItemsSource for each cell on every layout pass, matching the exact
            // DateTime.
            var dateInfoVm = ItemsSource?.FirstOrDefault(m => m?.DateTime == date);

            var dateInfo = dateInfoVm ?? new DateInfo(date, false);
            dateInfo.IsSelected = _currentDate == date; ;
            dateInfo.IsHoliday = isHoliday;

            dateInfoView.SetDateInfo(dateInfo, _childWidth);
        }

        /// <summary>
        /// Builds ten views with a default date, which normally matches no shown day, so each view
        /// gets full data on its first layout.
        /// </summary>
        private void ResetItems()
        {
            Children.Clear();

            var backDate = new DateTime();

            for (var index = 0; index < 10; index++)
            {
                var child = new DateInfoView(new DateInfo(backDate, false));
                Children.Add(child);
            }
        }

        /// <summary>
        /// Remainder that is never negative, for example Mod(-3, 8) = 5, so negative shifts still
        /// give a valid child index.
        /// </summary>
        private int Mod(int x, int m)
        {
            var r = x % m;
            return r >= 0 ? r : r + m;
        }

        /// <summary>
        /// Result lies in (-m, 0], for example NegMod(3, 8) = -5.
        /// </summary>
        private double NegMod(double x, double m)
        {
            double r = x % m;
            return r > 0 ? r - m : r;
        }

        /// <summary>
        /// Detaches from the previous collection before attaching to the new one, so only the
        /// current source triggers re-layout.
        /// </summary>
        private void SetObservableHandler()
        {
            if (_observableCollection != null)
            {
                _observableCollection.CollectionChanged -= ItemSourceCollectionChanged;
            }

            if (ItemsSource is INotifyCollectionChanged observableCollection)
            {
                _observableCollection = observableCollection;
                _observableCollection.CollectionChanged += ItemSourceCollectionChanged;
            }
            else
            {
                _observableCollection = null;
            }
        }

        /// <summary>
        /// Two-way binding lets date changes from swipes and taps flow back to the bound view
        /// model.
        /// </summary>
        public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create(nameof(CurrentDate), typeof(DateTime?), typeof(SwipeWeekLayout), default(DateTime), BindingMode.TwoWay);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<DateInfo>), typeof(SwipeWeekLayout));
        public static readonly BindableProperty NbDaysProperty = BindableProperty.Create(nameof(NbDays), typeof(int), typeof(SwipeWeekLayout));

        /// <summary>
        /// Signature of DateSelected, which receives the newly set CurrentDate.
        /// </summary>
        public delegate void DateSelectedHandler(DateTime date);
    }
}
