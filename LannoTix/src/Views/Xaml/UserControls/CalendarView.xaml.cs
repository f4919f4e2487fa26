/*
 * Shows a month as a Monday-first grid of 42 day cells, reusing the same cells for every month.
 * The cells are built once at construction, and each refresh fills them with days from the
 * previous, current and next month. It also shows holiday flags, a circle on today and a count
 * badge taken from Statistics for the selected statistic type. A change of CurrentDate, the month
 * arrows or RefreshStatistics all go through Refresh. Refresh takes a one-slot semaphore, raises
 * BeforeRefreshing off the UI thread, then redraws the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using Mobile.Forms.Core.Views.CustomRenderers;
using LannoTix.Converters;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using LannoTix.Models.Ui;
using LannoTix.Views.Layout;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Grid = Xamarin.Forms.Grid;
using Label = Xamarin.Forms.Label;

namespace LannoTix.Views.Xaml.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarView
    {
        /// <summary>
        /// Count of one, so concurrent calls to Refresh run one after another and never redraw the
        /// shared cells at the same time.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Setting this property, directly or through a binding, runs CurrentDatePropertyChanged,
        /// which refreshes the grid for the new date.
        /// </summary>
        public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create(
            "CurrentDate", typeof(DateTime), typeof(CalendarView),
            DateTime.Now,
            propertyChanged: CurrentDatePropertyChanged);
        /// <summary>
        /// Six rows of seven columns; the cell at row r and column c is at index r * 7 + c, and day
        /// d of the shown month sits at index offset + d - 1.
        /// </summary>
        private readonly CalendarItem[] _calendarItems = new CalendarItem[6 * 7];

        private static readonly Color OtherMonthColor = Theme.WeekendColor;
        private static readonly Color SundayTextColor = Color.FromHex("#0b6a89");
        private static readonly Color TextColor = Color.FromHex("#3c3c3c");
        private static readonly Color TodayStrokeColor = Color.FromHex("#07465a");

        /// <summary>
        /// Month the grid currently shows; the month arrows step from this rather than from
        /// CurrentDate.
        /// </summary>
        private DateTime _dateDisplayed;
        private CalendarStatisticType _selectedStatisticType;
        private readonly HolidayRegion _region;

        /// <summary>
        /// Views for the sixth row, which lives in DaysContainer2 so the row can be hidden as a
        /// whole.
        /// </summary>
        private List<View> _daysContainer2Views;
        /// <summary>
        /// Views for the fifth row, which lives in DaysContainer1.
        /// </summary>
        private List<View> _daysContainer1Views;
        private List<View> _daysContainerViews;

        /// <summary>
        /// Month and day keys of holidays near the shown month, encoded as (month &lt;&lt; 5) +
        /// day; empty until the first refresh.
        /// </summary>
        private IEnumerable<int> _holidays;

        public CalendarView()
        {
            // The cells must exist before the grid is refreshed.
            InitializeComponent();
            BuildCalendar();
            var statType = UserSettings.Current.AgendaNavigationBarStats;
            // First throws if no label matches the saved status, so the saved setting must be one
            // of the dictionary's statuses.
            SelectedStatisticType = Dictionaries.CalendarStatisticLabels.First(x => x.AppointmentStatus == statType);
            var physician = UserSettings.Current.OfficePhysicians?.GetCurrent();
            // Holidays come from the current physician's country and zip code, or from the France
            // region when there is none.
            _region = physician != null ? HolidaysHelper.GetRegions(physician.CountryEnum, physician.Zipcode) : HolidayRegion.France;
            _holidays = Enumerable.Empty<int>();
        }

        /// <summary>
        /// Assigning a new value clears IsSelected on the old type and sets it on the new one,
        /// copies its badge colour, and saves its status to user settings. Assigning an equal value
        /// does nothing. Assigning null clears the old selection without saving anything.
        /// </summary>
        public CalendarStatisticType SelectedStatisticType
        {
            get => _selectedStatisticType;
            private set {
                if (Equals(_selectedStatisticType, value)) return;
                if (_selectedStatisticType != null)
                {
                    _selectedStatisticType.IsSelected = false;
                }

                if (value != null)
                {
                    value.IsSelected = true;
                    BadgeColor = value.BadgeColor;
                    UserSettings.Current.AgendaNavigationBarStats = value.AppointmentStatus;
                    UserSettings.Current.Save();
                }
                _selectedStatisticType = value;
                OnPropertyChanged();
            }
        }

        public DateTime CurrentDate
        {
            get => (DateTime) GetValue(CurrentDateProperty);
            set
            {
                // An equal date returns early, so re-selecting the same day does not trigger
                // another refresh.
                if (DateTime.Equals(CurrentDate, value)) return;
                SetValue(CurrentDateProperty, value);
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Async void because the bindable property callback must return void; the Task from
        /// Refresh is only awaited here.
        /// </summary>
        private static async void CurrentDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            await ((CalendarView) bindable).Refresh((DateTime) newValue);
        }

        /// <summary>
        /// Runs under the semaphore, so overlapping requests are queued in arrival order.
        /// BeforeRefreshing handlers run on a thread-pool thread and are awaited before the grid is
        /// drawn. This lets a handler load Statistics for the date first. The finally block
        /// releases the semaphore even when a handler throws.
        /// </summary>
        private async Task Refresh(DateTime date)
        {
            await _semaphore.WaitAsync();
            try
            {
                UpdateActivityStatus(true);
                await Task.Run(() => BeforeRefreshing?.Invoke(this, date));
                RefreshCalendarGrid(date);
                UpdateActivityStatus(false);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Marshals to the main thread, because Refresh may call it from a continuation that is not
        /// on the UI thread.
        /// </summary>
        public void UpdateActivityStatus(bool isRunning)
        {
            App.InvokeOnMainThread(() =>
            {
                ActivityIndicator.IsRunning = isRunning;
                ActivityIndicator.IsVisible = isRunning;
            });
        }

        /// <summary>
        /// Rows 0 to 3 go into DaysContainer at their own row, while rows 4 and 5 each go into row
        /// 0 of their own grid.
        /// </summary>
        private void BuildCalendar()
        {
            _daysContainer2Views = new List<View>();
            _daysContainer1Views = new List<View>();
            _daysContainerViews = new List<View>();
            for (var row = 0; row < 6; row++)
            {
                for (var col = 0; col < 7; col++)
                {
                    var calendarItem = BuildAndAddCalendarItem(col, row);
                    _calendarItems[row * 7 + col] = calendarItem;
                }
            }

            DaysContainer.AddRange(_daysContainerViews, true); 
            DaysContainer1.AddRange(_daysContainer1Views, true);
            DaysContainer2.AddRange(_daysContainer2Views, true);
        }

        /// <summary>
        /// The box is added before the button, so the button is drawn on top of it. The initial
        /// button text is only the cell index until the first refresh.
        /// </summary>
        private CalendarItem BuildAndAddCalendarItem(int col, int row)
        {
            var button = new Button
            {
                Text = (row * 7 + col).ToString(),
                TextColor = col == 6 ? SundayTextColor : TextColor,
                BackgroundColor = Color.Transparent,
                BorderWidth = 0,
            };
            
            var boxView = new BoxView {BackgroundColor = Color.White};

            var calendarItem = new CalendarItem
            {
                Button = button,
                BoxView = boxView,
                Row = row,
                Col = col
            };

            switch (row)
            {
                case 4:
                    Grid.SetRow(boxView, 0);
                    Grid.SetColumn(boxView, col);
                    Grid.SetRow(button, 0);
                    Grid.SetColumn(button, col);

                    _daysContainer1Views.Add(boxView);
                    _daysContainer1Views.Add(button);
                    break;
                case 5:
                    Grid.SetRow(boxView, 0);
                    Grid.SetColumn(boxView, col);
                    Grid.SetRow(button, 0);
                    Grid.SetColumn(button, col);

                    _daysContainer2Views.Add(boxView);
                    _daysContainer2Views.Add(button);
                    break;
                default:
                    Grid.SetRow(boxView, row);
                    Grid.SetColumn(boxView, col);
                    Grid.SetRow(button, row);
                    Grid.SetColumn(button, col);

                    _daysContainerViews.Add(boxView);
                    _daysContainerViews.Add(button);
                    break;
            }

            // Reads Year, Month and Day from the cell when clicked, so a click on a greyed day of
            // the next month moves to that month. When no DateSelected handler is attached the
            // click does nothing, not even changing CurrentDate. Otherwise CurrentDate is set
            // first, which starts a refresh, and then the event is raised.
            button.Clicked += (sender, args) =>
            {
                if (DateSelected == null) return;
                var date = new DateTime(calendarItem.Year, calendarItem.Month, calendarItem.Day);
                CurrentDate = date;
                DateSelected.Invoke(this, true, date);
            };

            return calendarItem;
        }

        /// <summary>
        /// Builds a button that follows IsSelected through bindings. The background and text colour
        /// use the same two colours in swapped order, so the text contrasts with the background
        /// whether or not the type is selected.
        /// </summary>
        private static View BuildStatisticTypeButton(CalendarStatisticType statisticType, EventHandler buttonAction)
        {
            var grid = new Grid
            {
                BackgroundColor = Color.White,
                BindingContext = statisticType,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
            };

            var button = new Button
            {
                Text = statisticType.Label,
                TextColor = Theme.TitleColor,
                BindingContext = statisticType,
                BackgroundColor = Color.White,
                Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(4, 0) : new Thickness(0),
            };

            grid.SetBinding(VisualElement.BackgroundColorProperty, 
                nameof(CalendarStatisticType.IsSelected), 
                converter: new SelectedColorConverter(Theme.TitleColor, Color.White));
            button.SetBinding(VisualElement.BackgroundColorProperty, 
                nameof(CalendarStatisticType.IsSelected), 
                converter: new SelectedColorConverter(Theme.TitleColor, Color.White));
            
            button.SetBinding(Button.TextColorProperty, 
                nameof(CalendarStatisticType.IsSelected), 
                converter: new SelectedColorConverter(Color.White, Theme.TitleColor));

            button.Clicked += buttonAction;
            grid.Children.Add(button);

            return grid;
        }

        /// <summary>
        /// Uses the same row mapping as BuildCalendar. Views added here come after the cell's
        /// button, so they are drawn above it.
        /// </summary>
        private void AddViewInCalendar(View view, CalendarItem calendarItem)
        {
            switch (calendarItem.Row)
            {
                case 4:
                    DaysContainer1.Children.Add(view, calendarItem.Col, 0);
                    break;
                case 5:
                    DaysContainer2.Children.Add(view, calendarItem.Col, 0);
                    break;
                default:
                    DaysContainer.Children.Add(view, calendarItem.Col, calendarItem.Row);
                    break;
            }
        }

        private void RemoveViewInCalendar(View view, CalendarItem calendarItem)
        {
            
            switch (calendarItem.Row)
            {
                case 4:
                    DaysContainer1.Children.Remove(view);
                    break;
                case 5:
                    DaysContainer2.Children.Remove(view);
                    break;
                default:
                    DaysContainer.Children.Remove(view);
                    break;
            }
        }

        /// <summary>
        /// i is the zero-based day within the month. For example, 14 March gives the key (3
        /// &lt;&lt; 5) + 14 = 110, and keys are unique because a day never exceeds 31. The fourth
        /// Update argument compares the cell only with CurrentDate's day and month, not its year.
        /// </summary>
        private CalendarItem GetAndUpdateCalendarItem(DateTime selectedDate, int i, int offset)
        {
            var item = _calendarItems[i + offset];
            var day = i + 1;
            var dayM = (selectedDate.Month << 5) + day;
            var isHoliday = _holidays.Any(x => x == dayM);
            item.Update(day, selectedDate.Month, selectedDate.Year, day == CurrentDate.Day && selectedDate.Month == CurrentDate.Month, isHoliday);
            return item;
        }
        
        private void RefreshCalendarGrid(DateTime date)
        {
            _dateDisplayed = date;
            var firstDayOfMonth = new DateTime(date.Year, date.Month, 1);
            // DayOfWeek counts from Sunday = 0, and this shifts it so Monday gives 0 and Sunday
            // gives 6. For example, a month starting on a Wednesday (3) gives (3 + 6) % 7 = 2
            // leading cells from the previous month.
            var offset = ((int) firstDayOfMonth.DayOfWeek + 6) % 7;
            var daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);

            // The year is left out of the month title when the shown month is in the current year.
            MonthLabel.Text = date.ToString(date.Year == DateTime.Now.Year ? "MMMM" : "MMMM yyyy", CultureInfoExtension.DateTimeUpperCase);

            // Rows 5 and 6 are shown only when needed. For example, a 31-day month starting on a
            // Sunday gives 6 + 31 = 37, which shows both. A 28-day February starting on a Monday
            // gives 28, which hides both.
            DaysContainer2.IsVisible = offset + daysInMonth > 35;
            DaysContainer1.IsVisible = offset + daysInMonth > 28;
            
            RefreshPreviousMonthItems(date, offset);
            RefreshCurrentMonthItems(date, offset, daysInMonth);
            RefreshNextMonthItems(date, offset, daysInMonth);
        }

        /// <summary>
        /// Holiday keys are rebuilt here before this month's cells are updated. The today circle
        /// compares against the device clock, so it is independent of CurrentDate.
        /// </summary>
        private void RefreshCurrentMonthItems(DateTime date, int offset, int daysInMonth)
        {
            var todayDate = DateTime.Now.Date;
            var nowIsInCurrentMonth = todayDate.Month == date.Month
                                      && todayDate.Year == date.Year;
            var nowDay = todayDate.Day;
            
            var firstDayOfMonth = new DateTime(date.Year, date.Month, 1);
            
            // For a month starting 1 March, the window passed runs from 22 February to 8 April.
            // This covers the adjacent-month days that can appear in the grid. The keys ignore the
            // year, so a window crossing the December to January boundary still has distinct month
            // values.
            var fromHoliday = firstDayOfMonth.AddMonths(1).AddDays(7);
            var untilHoliday = firstDayOfMonth.AddMonths(-1).AddDays(21);
            var holidays = HolidaysHelper.NextHolidays(_region, untilHoliday, fromHoliday).ToList();
            _holidays = holidays.Select(x=> (x.Date.Month << 5) + x.Date.Day).ToArray();

            for (var i = 0; i < daysInMonth; i++)
            {
                var calendarItem = GetAndUpdateCalendarItem(date, i, offset);
                RefreshTodayCircle(nowIsInCurrentMonth, nowDay, calendarItem);
                RefreshStatisticBadge(calendarItem);
            }
        }

        private void RefreshNextMonthItems(DateTime date, int offset, int daysInMonth)
        {
            // end is the index just past the month's last day. When it is a multiple of 7 the last
            // used row is full and no next-month days are needed.
            var end = offset + daysInMonth;
            if (end % 7 == 0) return;
             
            var fromDayIndex = end;
            // Rounds up to the end of that row. For example, offset 2 with 31 days gives end 33
            // and stops at 35, filling days 1 and 2 of the next month.
            var toDayIndex = fromDayIndex + 7 - fromDayIndex % 7;
             
            var day = 1;
            int dayM, month;
            // December rolls over to January of the following year; the variables are then passed
            // as month and year to UpdateOtherMonthCalendarItem.
            if (date.Month == 12)
            {
                dayM = 1;
                month = date.Year + 1;
            }
            else
            {
                dayM = date.Month + 1;
                month = date.Year;
            }
            
            for (var i = fromDayIndex; i < toDayIndex; i++)
            {
                UpdateOtherMonthCalendarItem(i, day, dayM, month);
                day++;
            }
        }

        private void RefreshPreviousMonthItems(DateTime date, int offset)
        {
            if (offset == 0) return;
            
            int dayM, year;
            if (date.Month == 1)
            {
                dayM = 12;
                year = date.Year - 1;
            }
            else
            {
                dayM = date.Month - 1;
                year = date.Year;
            }
            
            var lastDays = DateTime.DaysInMonth(year, dayM);
            
            for (var i = 0; i < offset; i++)
            {
                // Fills the first offset cells with the last days of the previous month. For
                // example, offset 2 after a 28-day month gives i = 0 as day 27 and i = 1 as day
                // 28.
                var day = lastDays - (offset - i - 1);
                UpdateOtherMonthCalendarItem(i, day, dayM, year);
            }
        }

        /// <summary>
        /// Statistics are matched only by day number, so they are taken to belong to the shown
        /// month. The badge is built once per cell and afterwards only updated and shown or hidden.
        /// </summary>
        private void RefreshStatisticBadge(CalendarItem calendarItem)
        {
            var stat = Statistics?.FirstOrDefault(x => x.Day == calendarItem.Day);
            if (stat == null)
            {
                if (calendarItem.StatBadge != null) calendarItem.StatBadge.IsVisible = false;
                return;
            }
                    
            var val = stat.Stat;
            
            if (calendarItem.StatBadge == null)
            {
                var badge = BuildBadge(calendarItem, val);
                AddViewInCalendar(badge, calendarItem);
            }
            else
            {
                calendarItem.SetStatisitic(val, BadgeColor);
                calendarItem.StatBadge.IsVisible = true;
            }
        }

        /// <summary>
        /// The circle is created on first need and kept on the cell, and later refreshes only
        /// toggle its visibility.
        /// </summary>
        private void RefreshTodayCircle(bool nowIsInCurrentMonth, int nowDay, CalendarItem calendarItem)
        { 
            var isToday = nowIsInCurrentMonth && nowDay == calendarItem.Day;

            if (calendarItem.TodayCircle != null)
            {
                calendarItem.TodayCircle.IsVisible = isToday;
                return;
            }

            if (!isToday) return;
            
            var todayCircle = BuildCircle(TodayStrokeColor, Color.Transparent);

            calendarItem.TodayCircle = todayCircle;   
            AddViewInCalendar(todayCircle, calendarItem);
        }

        /// <summary>
        /// Same holiday key as GetAndUpdateCalendarItem, but the cell is drawn with the colour used
        /// for days outside the shown month.
        /// </summary>
        private void UpdateOtherMonthCalendarItem(int i, int day, int month, int year)
        {
            var item = _calendarItems[i];
            var dayM = (month << 5) + day;
            var isHoliday = _holidays.Any(x => x == dayM);
            item.Update(day, month, year, OtherMonthColor, isHoliday);
        }

        /// <summary>
        /// Builds an 18 by 14 rounded badge placed at the top right of the cell. It gives the views
        /// to the item through SetBadge, then sets the count and BadgeColor.
        /// </summary>
        private View BuildBadge(CalendarItem calendarItem, int val)
        {
            var badgeView = new LocalShapeView
            {
                ShapeType = ShapeType.RoundedRectangle,
                ShapeRadius = 6,
                Color = BadgeColor,
                WidthRequest = 18,
                HeightRequest = 14 
            };
                    
            var badgeLabel = new Label
            {
                Text = val.ToString(),
                TextColor = Color.White,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            if (Device.RuntimePlatform == Device.Android)
            {
                // Nudges the label up on Android so the number sits centred in the small badge.
                badgeLabel.Margin = new Thickness(0, -2, 0, 0);                       
            }
                    
            var badge = new Grid
            {
                Children =
                {
                    badgeView,
                    badgeLabel
                },
                WidthRequest = 18,
                HeightRequest = 14,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 1, 0, 0)
            };

            calendarItem.SetBadge(badgeLabel, badgeView, badge);
            calendarItem.SetStatisitic(val, BadgeColor);
            return badge;
        }

        /// <summary>
        /// Moves only the displayed month, leaving CurrentDate unchanged; BeforeRefreshing still
        /// receives the new month's date.
        /// </summary>
        private async void PreviousMonthButton_OnClicked(object sender, EventArgs e)
        {
            await Refresh(_dateDisplayed.AddMonths(-1));
        }

        private async void NextMonthButton_OnClicked(object sender, EventArgs e)
        {
            await Refresh(_dateDisplayed.AddMonths(1));
        }

        /// <summary>
        /// Does nothing for an unknown status or for the one already selected. Otherwise the
        /// selection change is saved to settings and the shown month is redrawn with the new badge
        /// colour.
        /// </summary>
        public async Task RefreshStatistics(AppointmentStatus appointmentStatus)
        {
            var selectedStatisticType = Dictionaries.CalendarStatisticLabels.FirstOrDefault(x => x.AppointmentStatus == appointmentStatus);
            if (selectedStatisticType == null) return;
            if (SelectedStatisticType?.AppointmentStatus == appointmentStatus) return;
            SelectedStatisticType = selectedStatisticType;
            await Refresh(_dateDisplayed);
        }

        /// <summary>
        /// hasSelectedDate is true for every invocation raised by a cell click.
        /// </summary>
        public delegate void DateSelectedHandler(CalendarView c, bool hasSelectedDate, DateTime date);
        public event DateSelectedHandler DateSelected;

        public delegate void BeforeRefreshingHandler(CalendarView c, DateTime date);
        public event BeforeRefreshingHandler BeforeRefreshing;

        private static View BuildCircle(Color strokeColor, Color backgroundColor)
        {
            // The circle is 35 units wide on iOS and 40 units elsewhere.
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
        /// The grid reads this only while refreshing, so a new value appears after the next
        /// Refresh; the equality check is by reference for ordinary collections.
        /// </summary>
        public IEnumerable<DayStatistic> Statistics
        {
            get => _stats;
            set
            {
                if (Equals(Statistics, value)) return;
                _stats = value;
                OnPropertyChanged();
            }
        }

        private Color _badgeBackgroundColor;
        private IEnumerable<DayStatistic> _stats;

        /// <summary>
        /// Taken from the selected statistic type. Existing badges pick up a changed colour only
        /// when their cell is next refreshed.
        /// </summary>
        protected Color BadgeColor
        {
            get => _badgeBackgroundColor;
            set
            {
                if (_badgeBackgroundColor == value) return;
                _badgeBackgroundColor = value;
                OnPropertyChanged();
            }
        }
    }
}
