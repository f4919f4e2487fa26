/*
 * Shows a Monday-first month calendar made of three parts: a title bar with previous, next and
 * today buttons, a row of weekday labels, and a panel of day cells that is rebuilt for each month.
 * Setting CurrentDate, tapping an arrow or swiping calls RefreshForMonth. RefreshForMonth lets one
 * refresh run at a time, raises BeforeRefreshing, builds a detached grid (off the UI thread except
 * on UWP/Windows) and swaps it in on the main thread. Tapping a day sets CurrentDate and raises
 * DateSelected, and Statistics supplies per-day badge numbers that are read during each rebuild.
 * Pan recognizers on the calendar, the panel, the labels and every cell all feed one handler, so a
 * drag from anywhere moves the panel and labels together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Castings;
using Mobile.Forms.Core.Views;
using Mobile.Forms.Core.Views.CustomRenderers;
using LannoTix.Extensions;
using LannoTix.Models.Ui;
using LannoTix.Views.UserControls;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using CultureInfoExtension = Mobile.Core.Extensions.CultureInfoExtension;
using Device = Xamarin.Forms.Device;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTix.Views.Utils
{
    public class Calendar : Grid
    {
        private static readonly Color CalendarBackgroundColor = Theme.BackgroundColor;
        protected static readonly Color BorderColor = Color.FromHex("#cccccc");

        /// <summary>
        /// Pale fill for the adjacent-month cells that pad the first and last weeks;
        /// SundayTextColor marks column 6, which is Sunday in the Monday-first layout.
        /// </summary>
        private static readonly Color OtherMonthColor = Color.FromHex("#ebf9fd");
        private static readonly Color SundayTextColor = Color.FromHex("#0b6a89");
        private static readonly Color TextColor = Color.FromHex("#3c3c3c");
        private static readonly Color TodayStrokeColor = Color.FromHex("#07465a");
        private static readonly Color CurrentDayCircleColor = Color.FromHex("#cbeffb");

        /// <summary>
        /// Defaults to DateTime.Now. Its change callback rebuilds the grid for the new value's
        /// month, so assigning a date also navigates to it.
        /// </summary>
        public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create(nameof(CurrentDate),
            typeof(DateTime), typeof(Calendar), DateTime.Now, BindingMode.Default, null, CurrentDatePropertyChanged);

        /// <summary>
        /// Horizontal drag, in TotalX units, that must be exceeded for a swipe to change month;
        /// shorter drags animate back to the centre.
        /// </summary>
        private const int SwipeDmz = 50;

        /// <summary>
        /// Holds the current month's day grid, which each refresh replaces whole rather than edits.
        /// </summary>
        private readonly ContentView _daysPanel;
        private Label _calendarHeaderLabel;
        private ActivityIndicator _activityIndicator;

        /// <summary>
        /// Month being shown. It can differ from CurrentDate after arrow taps or swipes, and all
        /// navigation is relative to it.
        /// </summary>
        private DateTime _dateDisplayed;
        private Grid _daylabelsGrid;
        /// <summary>
        /// Allows one RefreshForMonth at a time; a second request waits, and the last refresh to
        /// run decides _dateDisplayed and the grid shown.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// _x is the latest TotalX of the current pan and _lastX the one before; their difference
        /// shows when the finger has stalled.
        /// </summary>
        private double _x, _lastX;
        /// <summary>
        /// Set once a swipe is committed for the current pan, so later Running, Completed or
        /// Canceled updates do not trigger a second month change.
        /// </summary>
        private bool _swap;
        private const int RowHeight = 44;
        public event DateSelectedHandler DateSelected;
        public event BeforeRefreshingHandler BeforeRefreshing;

        public Calendar()
        {
            BackgroundColor = CalendarBackgroundColor;
            _daysPanel = new ContentView();

            // Title bar is 40 high, weekday labels 24, and the day panel is auto-sized to however
            // many week rows the month needs.
            this.AddRow(40);
            this.AddRow(24);
            this.AddRow(1, GridUnitType.Auto);

            Children.Add(BuildCalendarTitleBar());
            Children.Add(BuildCalendarHeader(), 0, 1);
            Children.Add(_daysPanel, 0, 2);

            // The calendar and the panel share this recognizer. Cells and weekday labels get their
            // own with the same handler, so a drag starting anywhere updates the same _x and _swap
            // state.
            var panGestureRecognizer = new PanGestureRecognizer();
            panGestureRecognizer.PanUpdated += DayPanelSwipeRecognizer;

            GestureRecognizers.Add(panGestureRecognizer);
            _daysPanel.GestureRecognizers.Add(panGestureRecognizer);
        }

        public DateTime CurrentDate
        {
            get => (DateTime) GetValue(CurrentDateProperty);
            set
            {
                // Returning early on an equal date means reassigning the shown date does not
                // rebuild the grid.
                if (DateTime.Equals(CurrentDate, value))
                {
                    return;
                }

                SetValue(CurrentDateProperty, value);
                // The caller-name default makes this raise PropertyChanged for CurrentDate, in
                // addition to the notification SetValue raises.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// async void lets the bindable-property callback start a refresh; the setter that
        /// triggered it does not wait for the rebuild.
        /// </summary>
        private static async void CurrentDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            await ((Calendar)bindable).RefreshForMonth((DateTime)newValue);
        }

        private IEnumerable<DayStatistic> _statistics;

        /// <summary>
        /// Read only while a grid is being built, so setting it redraws nothing. Set it before a
        /// refresh, for example in a BeforeRefreshing handler, which runs just before the build.
        /// </summary>
        public IEnumerable<DayStatistic> Statistics
        {
            get => _statistics;
            set
            {
                if (Equals(Statistics, value))
                {
                    return;
                }

                _statistics = value;
                OnPropertyChanged();
            }
        }

        private Color _badgeColor;

        /// <summary>
        /// Fill colour of day badges, read as each badge is built, so a change shows only after the
        /// next refresh.
        /// </summary>
        protected Color BadgeColor
        {
            get => _badgeColor;
            set
            {
                if (_badgeColor == value)
                {
                    return;
                }

                _badgeColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Started resets the state. Running moves the view with the finger until two successive
        /// TotalX values differ by less than 2, then commits a swipe once. Completed or Canceled
        /// commits unless that already happened. Example: TotalX -80 then -81 differ by 1, so
        /// SwipeCalendar sees _x = -81 &lt; -50 and moves to the next month.
        /// </summary>
        private async void DayPanelSwipeRecognizer(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _x = 0;
                    _swap = false;
                    break;
                case GestureStatus.Running:
                    if (_swap)
                    {
                        return;
                    }

                    _lastX = _x;
                    _x = e.TotalX;

                    // A near-zero step is treated as the finger pausing, which commits the swipe
                    // before release.
                    if (Math.Abs(_lastX - _x) < 2 && !_swap)
                    {
                        _swap = true;
                        await SwipeCalendar();
                    }
                    else
                    {
                        // Only the day panel and the weekday labels follow the finger; the title
                        // bar stays put.
                        _daysPanel.TranslationX = e.TotalX;
                        _daylabelsGrid.TranslationX = e.TotalX;
                    }

                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    if (_swap)
                    {
                        return;
                    }

                    await SwipeCalendar();
                    break;
            }
        }

        /// <summary>
        /// Decides from the last recorded TotalX. Below -50 the view slides left and shows the next
        /// month; above +50 it slides right and shows the previous month; otherwise it animates
        /// back to 0. Width + 20 pushes the panel fully past the edge.
        /// </summary>
        private async Task SwipeCalendar()
        {
            var gridWitdh = _daysPanel.Width + 20;

            if (_x < -SwipeDmz)
            {
                // The label animation is not awaited and runs alongside the awaited panel slide of
                // the same 150 ms.
                _daylabelsGrid.TranslateTo(-gridWitdh, 0, 150, Easing.SinOut);
                await _daysPanel.TranslateTo(-gridWitdh, 0, 150, Easing.SinOut);
                // The grid is rebuilt while the panel is off-screen, then ResetGridPosition brings
                // it back.
                await RefreshForMonth(_dateDisplayed.AddMonths(1));
                await ResetGridPosition();
            }
            else if (_x > SwipeDmz)
            {
                _daylabelsGrid.TranslateTo(gridWitdh, 0, 150, Easing.SinOut);
                await _daysPanel.TranslateTo(gridWitdh, 0, 150, Easing.SinOut);
                await RefreshForMonth(_dateDisplayed.AddMonths(-1));
                await ResetGridPosition();
            }
            else
            {
                _daysPanel.TranslateTo(0, 0, 300, Easing.SinIn);
                await _daylabelsGrid.TranslateTo(0, 0, 300, Easing.SinIn);
            }
       }

        /// <summary>
        /// Opacity is set to 0 before translation is zeroed, so the jump back to the centre is
        /// hidden; both views then fade in over 250 ms.
        /// </summary>
        private async Task ResetGridPosition()
        {
            _daysPanel.Opacity = 0;
            _daylabelsGrid.Opacity = 0;

            _daysPanel.TranslationX = 0;
            _daylabelsGrid.TranslationX = 0;

             _daysPanel.FadeTo(1, 250, Easing.SinIn);
            await _daylabelsGrid.FadeTo(1, 250, Easing.SinIn);
        }

        /// <summary>
        /// Rebuilds the month already shown, for instance after Statistics or BadgeColor changes.
        /// </summary>
        public async Task Refresh()
        {
            await RefreshForMonth(_dateDisplayed);
        }

        /// <summary>
        /// Records the target month, shows the busy indicator, raises BeforeRefreshing, builds the
        /// grid, then hides the indicator. Releasing in finally keeps a failed build from blocking
        /// every later refresh.
        /// </summary>
        private async Task RefreshForMonth(DateTime date)
        {
            await _semaphore.WaitAsync();
            try
            {
                _dateDisplayed = date;
                UpdateActivityStatus(true);

                // On UWP/Windows the handler and build run on the calling thread; elsewhere they
                // run on a pool thread, and the grid swap is marshaled to the UI thread by
                // UpdateCalendarContent.
                if (Device.RuntimePlatform == "UWP" || Device.RuntimePlatform == "Windows")
                {
                   BeforeRefreshing?.Invoke(this, date);                    
                   RefreshCalendarItems(date);
                }
                else
                {
                    await Task.Run(() =>
                    {
                        BeforeRefreshing?.Invoke(this, date);                    
                        RefreshCalendarItems(date);
                    });
                }

                UpdateActivityStatus(false);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Builds a detached 7-column grid. It holds leading cells from the previous month, then
        /// one white cell per day that can carry a selection circle, a today ring, the day button
        /// and a badge, then trailing next-month cells. The grid is attached only at the end.
        /// </summary>
        private void RefreshCalendarItems(DateTime date)
        {
            var tempDaysGrid = new Grid
            {
                BackgroundColor = BorderColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                ColumnSpacing = 1,
                RowSpacing = 1,
                Padding = 1
            };
            tempDaysGrid.AddColumns(7);
            int currentYear = date.Year;
            int currentMonth = date.Month;

            var beginningOfMonth = new DateTime(currentYear, currentMonth, 1);
            // Maps DayOfWeek (Sunday = 0) to a Monday-first column. For example, a month starting
            // on a Friday (5) gives (5 + 6) % 7 = 4, and a Sunday gives 6.
            int dayInWeekIndex = ((int)beginningOfMonth.DayOfWeek + 6) % 7; //starts Monday!!!
            // Returns 0 when a partial first row was added and -1 otherwise, so the loop's row
            // increment for a Monday day 1 lands on row 0.
            int weekIndex = BuildDaysFromPreviousMonth(tempDaysGrid, beginningOfMonth, currentYear, currentMonth, dayInWeekIndex);

            var withStatistics = Statistics != null && Statistics.Any();
            var daysInCurrentMonth = DateTime.DaysInMonth(currentYear, currentMonth);

            for (int dayIndex = 1; dayIndex <= daysInCurrentMonth; dayIndex++)
            {
                // A new row starts whenever the column wraps to Monday, including day 1 when the
                // month begins on a Monday.
                if (dayInWeekIndex == 0)
                {
                    tempDaysGrid.AddRow(RowHeight);
                    weekIndex++;
                }

                var gridCell = new BoxView
                {
                    BackgroundColor = Color.White
                };

                var panGestureRecognizer = new PanGestureRecognizer();
                panGestureRecognizer.PanUpdated += DayPanelSwipeRecognizer;
                gridCell.GestureRecognizers.Add(panGestureRecognizer);

                tempDaysGrid.Children.Add(gridCell, dayInWeekIndex, weekIndex);

                var today = DateTime.Now.Date;

                var isCurrentDayInCurrentMonth = today.Month == currentMonth && today.Year == currentYear;
                var currentDay = today.Day;

                var showTheDateSelected = CurrentDate.Month == currentMonth && CurrentDate.Year == currentYear;
                var selectedDay = CurrentDate.Day;

                // Later Children.Add calls stack above earlier ones in the same cell, so the
                // selected fill sits under today's ring, and both sit under the button and badge.
                if (showTheDateSelected && selectedDay == dayIndex)
                    tempDaysGrid.Children.Add(BuildCircle(Color.Transparent, CurrentDayCircleColor), dayInWeekIndex, weekIndex);

                if (isCurrentDayInCurrentMonth && currentDay == dayIndex)
                    tempDaysGrid.Children.Add(BuildCircle(TodayStrokeColor, Color.Transparent), dayInWeekIndex, weekIndex);

                tempDaysGrid.Children.Add(BuildCalendarDayButton(dayInWeekIndex, currentYear, currentMonth, dayIndex), dayInWeekIndex, weekIndex);

                if (withStatistics)
                {
                    // Matches on day number only, so every entry is taken as belonging to the
                    // month being built; with duplicates the first match wins.
                    var daystat = Statistics.FirstOrDefault(x => x.Day == dayIndex);
                    if (daystat != null)
                        tempDaysGrid.Children.Add(BuildBadge(daystat.Stat), dayInWeekIndex, weekIndex);
                }

                // After Sunday (column 6) the column wraps to 0, which makes the next day open a
                // new row.
                dayInWeekIndex = (dayInWeekIndex == 6) ? 0 : dayInWeekIndex + 1; //Next day
            }

            // dayInWeekIndex is now the column after the last day; 0 means the final week is
            // already full.
            BuildDaysForNextMonth(tempDaysGrid, currentYear, currentMonth, dayInWeekIndex, weekIndex);
            UpdateCalendarContent(date, tempDaysGrid);
        }

        /// <summary>
        /// Marshals to the main thread, so it can be called from the pool thread used during a
        /// refresh.
        /// </summary>
        public void UpdateActivityStatus(bool isRunning)
        {
            App.InvokeOnMainThread(() =>
            {
                _activityIndicator.IsRunning = isRunning;
                _activityIndicator.IsVisible = isRunning;
            });
        }

        private void UpdateCalendarDateTitle(DateTime date)
        {
            // Months in the current year show the full month name, and other years show the
            // abbreviated month plus a two-digit year, formatted with
            // CultureInfoExtension.DateTimeUpperCase.
            _calendarHeaderLabel.Text = date.ToString(date.Year == DateTime.Now.Year ? "MMMM" : "MMM yy",
                CultureInfoExtension.DateTimeUpperCase);
        }

        private void UpdateCalendarContent(DateTime date, View tempDaysGrid)
        {
            // HACK ANDROID: need this to stay on the .UI thread or it will crash
            App.InvokeOnMainThread(() =>
            {
                UpdateCalendarDateTitle(date);
                _daysPanel.Content = tempDaysGrid;
            });
        }

        /// <summary>
        /// Fills columns 0 to dayInWeekIndex-1 of row 0 with the last days of the previous month.
        /// Example: with the 1st in column 4 and a 30-day previous month, AddDays(-4) gives day 27,
        /// so the buttons read 27, 28, 29, 30.
        /// </summary>
        private int BuildDaysFromPreviousMonth(Grid tempDaysGrid, DateTime beginningOfMonth, int currentYear,
            int currentMonth, int dayInWeekIndex)
        {
            if (dayInWeekIndex == 0)
            {
                return -1;
            }

            var previousMonth = beginningOfMonth.AddDays(-dayInWeekIndex);
            var previousMonthDay = previousMonth.Day;

            tempDaysGrid.AddRow(RowHeight);

            for (int i = 0; i < dayInWeekIndex; i++)
            {
                var boxView = new BoxView {BackgroundColor = OtherMonthColor};

                var panGestureRecognizer = new PanGestureRecognizer();
                panGestureRecognizer.PanUpdated += DayPanelSwipeRecognizer;
                boxView.GestureRecognizers.Add(panGestureRecognizer);

                tempDaysGrid.Children.Add(boxView, i, 0);
                // In January the previous-month buttons use December of the previous year.
                tempDaysGrid.Children.Add(currentMonth == 1
                        ? BuildCalendarDayButton(i, currentYear - 1, 12, previousMonthDay + i)
                        : BuildCalendarDayButton(i, currentYear, currentMonth - 1, previousMonthDay + i), i,
                    0);
            }

            return 0;
        }

        /// <summary>
        /// Fills the rest of the last row with days 1 onward of the next month. Example: if the
        /// last day is in column 2, dayInWeekIndex is 3 and days 1 to 4 go in columns 3 to 6.
        /// </summary>
        private void BuildDaysForNextMonth(Grid tempDaysGrid, int currentYear, int currentMonth, int dayInWeekIndex,
            int weekIndex)
        {
            if (dayInWeekIndex == 0)
                return;

            for (int i = 0; i < (7 - dayInWeekIndex); i++)
            {
                var boxView = new BoxView {BackgroundColor = OtherMonthColor};

                var panGestureRecognizer = new PanGestureRecognizer();
                panGestureRecognizer.PanUpdated += DayPanelSwipeRecognizer;
                boxView.GestureRecognizers.Add(panGestureRecognizer);

                tempDaysGrid.Children.Add(boxView, dayInWeekIndex + i, weekIndex);
                // In December the next-month buttons use January of the following year.
                tempDaysGrid.Children.Add(currentMonth == 12
                        ? BuildCalendarDayButton(dayInWeekIndex + i, currentYear + 1, 1, i + 1)
                        : BuildCalendarDayButton(dayInWeekIndex + i, currentYear, currentMonth + 1, i + 1),
                    dayInWeekIndex + i, weekIndex);
            }
        }

        /// <summary>
        /// Icon button for the title bar. On Android its width is fixed at 40, the same as the grid
        /// columns it sits in.
        /// </summary>
        private static AwesomeButtonV5 BuildCalendarAction(AwesomeCharV5 icon, EventHandler handler)
        {
            var btn = new AwesomeButtonV5
            {
                Icon = icon,
                TextColor = Theme.TitleColor,
                FontSize = 20
            };

            btn.Clicked += handler;

            if (Device.RuntimePlatform == Device.Android)
            {
                btn.WidthRequest = 40;
            }

            return btn;
        }

        /// <summary>
        /// i is the column, and column 6 gets the Sunday colour. The Clicked handler does nothing
        /// without a DateSelected subscriber, so CurrentDate is not changed either.
        /// </summary>
        private Button BuildCalendarDayButton(int i, int year, int month, int day)
        {
            var btn = new Button
            {
                TextColor = i == 6 ? SundayTextColor : TextColor,
                Text = day.ToString(),
                BackgroundColor = Color.Transparent,
                BorderWidth = 0
            };

            if (Device.RuntimePlatform != "UWP"
                && Device.RuntimePlatform != "Windows")
            {
                btn.FontSize = 14;
            }

            btn.Clicked += (object sender, EventArgs args) =>
            {
                if (DateSelected == null)
                    return;

                // Tapping an adjacent-month cell sets CurrentDate in that month, and the property
                // callback then rebuilds the grid for it.
                var selectedDate = new DateTime(year, month, day);
                CurrentDate = selectedDate;
                DateSelected(this, true, selectedDate);
            };

            return btn;
        }

        private View BuildCalendarTitleBar()
        {
            var grid = new Grid();

            // Columns hold, in order, the previous arrow, the centred label with the indicator,
            // the next arrow and the today button.
            grid.AddColumn(40);
            grid.AddColumn(1, GridUnitType.Star);
            grid.AddColumn(40);
            grid.AddColumn(40);

            var prevMonth = BuildCalendarAction(AwesomeCharV5.ChevronLeft,
                async (s, e) => await RefreshForMonth(_dateDisplayed.AddMonths(-1)));

            var nextMonth = BuildCalendarAction(AwesomeCharV5.ChevronRight,
                async (s, e) => await RefreshForMonth(_dateDisplayed.AddMonths(1)));

            // Neither sets CurrentDate nor refreshes; it only raises DateSelected with false and
            // the service's current time, leaving the response to the handler.
            var today = BuildCalendarAction(AwesomeCharV5.Calendar, (s, e) =>
            {
                var currentDate = MobileUnity.Resolve<IDateTimeService>().Now;
                DateSelected?.Invoke(this, false, currentDate);
            });

            grid.Children.Add(prevMonth);
            grid.Children.Add(nextMonth, 2, 0);
            grid.Children.Add(today, 3, 0);

            _calendarHeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                TextColor = Theme.TitleColor,
                FontSize = 20
            };

            _activityIndicator = new ActivityIndicator
            {
                HeightRequest = 24,
                IsRunning = false,
                IsVisible = false
            };

            var c = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            c.Children.Add(_calendarHeaderLabel);
            c.Children.Add(_activityIndicator);

            grid.Children.Add(c, 1, 0);

            return grid;
        }

        private View BuildCalendarHeader()
        {
            // Kept in a field because swipes translate and fade it together with the day panel.
            _daylabelsGrid = new Grid
            {
                BackgroundColor = BorderColor,
                Padding = new Thickness(0, 0, 0, 0), ColumnSpacing = 0, RowSpacing = 0
            };

            _daylabelsGrid.AddRow(24);
            _daylabelsGrid.AddColumns(7);

            _daylabelsGrid.Children.Add(BuildCalendarHeaderItem("Lun."), 0, 0);
            _daylabelsGrid.Children.Add(BuildCalendarHeaderItem("Mar."), 1, 0);
            _daylabelsGrid.Children.Add(BuildCalendarHeaderItem("Mer."), 2, 0);
            _daylabelsGrid.Children.Add(BuildCalendarHeaderItem("Jeu."), 3, 0);
            _daylabelsGrid.Children.Add(BuildCalendarHeaderItem("Ven."), 4, 0);
            _daylabelsGrid.Children.Add(BuildCalendarHeaderItem("Sam."), 5, 0);
            // Only the Sunday label, in column 6, gets the Sunday colour, matching the day-button
            // columns.
            _daylabelsGrid.Children.Add(BuildCalendarHeaderItem("Dim.", true), 6, 0);

            return _daylabelsGrid;
        }

        private View BuildCalendarHeaderItem(string dateLabel, bool isSunday = false)
        {
            var txtLabel = new Label
            {
                TextColor = isSunday ? SundayTextColor : TextColor, Text = dateLabel,
                HorizontalOptions = LayoutOptions.Center
            };

            var grid = new Grid {BackgroundColor = CalendarBackgroundColor};
            grid.Children.Add(txtLabel);

            // Gives each header label a recognizer so a drag that starts on the weekday row also
            // changes month.
            var panGestureRecognizer = new PanGestureRecognizer();
            panGestureRecognizer.PanUpdated += DayPanelSwipeRecognizer;
            grid.GestureRecognizers.Add(panGestureRecognizer);

            return grid;
        }

        private static View BuildCircle(Color strokeColor, Color backgroundColor)
        {
            // 35 on iOS and 40 elsewhere; centred in the cell beneath the day button.
            var size = Device.RuntimePlatform == Device.iOS ? 35 : 40;

            return new LocalShapeView
            {
                ShapeType = ShapeType.Circle,
                StrokeColor = strokeColor,
                Color = backgroundColor,
                WidthRequest = size,
                HeightRequest = size,
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// An 18x14 rounded box with the number on top, anchored to the top-right of the day cell.
        /// </summary>
        private View BuildBadge(int val)
        {
            var shapeView = new LocalShapeView
            {
                ShapeType = ShapeType.Box,
                ShapeRadius = 6,
                Color = BadgeColor,
                WidthRequest = 18,
                HeightRequest = 14,
            };

            var labelNb = new Label
            {
                Text = val.ToString(),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End
            };

            if (Device.RuntimePlatform != "UWP"
                && Device.RuntimePlatform != "Windows")
            {
                // Single-digit values get extra left margin to sit over the box's middle;
                // two-digit values start nearer its left edge.
                var left = val < 10 ? 4 : 0;
                labelNb.Margin = new Thickness(left, -3, 0, 0);
            }
            else
            {
                labelNb.FontSize = 12;
                var left = val < 10 ? 6 : 2;
                var top = Device.RuntimePlatform == Device.Android ? -2 : 0;
                labelNb.Margin = new Thickness(left, top, 0, 0);
            }

            var layout = new AbsoluteLayout
            {
                Children = {shapeView, labelNb},
                WidthRequest = 20,
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 1, 0, 0)
            };

            return layout;
        }

        /// <summary>
        /// Raised at the start of each refresh before the grid is built, on a pool thread except on
        /// UWP/Windows.
        /// </summary>
        public delegate void BeforeRefreshingHandler(Calendar c, DateTime date);

        /// <summary>
        /// hasSelectedDate is true for day-cell taps and false for the title-bar today button.
        /// </summary>
        public delegate void DateSelectedHandler(Calendar c, bool hasSelectedDate, DateTime date);
    }
}
