/*
 * Lays out a scrollable day-by-day agenda grid: column 0 carries hour labels, and each entry of
 * AppointmentsInfo gets its own column of tappable time cells with positioned appointment views on
 * top. A change of AppointmentsInfo runs Refresh, which, while holding _calendarUpdateSemaphore,
 * first calls BuildGrid to fit row and column definitions and cell views to the day count, then
 * BuildAgenda to recycle and rebuild the appointment views. View construction runs inside
 * Task.Run, while grid insertions and removals happen outside it. Background cells are cached per
 * column and appointment views are pooled in a stack, so repeated refreshes reuse views instead of
 * recreating them. Taps become RowClicked with a concrete date and time or are relayed as
 * AppointmentClicked, and a colour change on the bound AgendaViewModel recolours existing slots
 * under the same semaphore.
 */
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Agenda;
using LannoTix.Models.Local;
using LannoTix.ViewModels.Agenda;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using LannoTix.Views.Layout;

namespace LannoTix.Views.Xaml.Agenda
{
    /// <inheritdoc />
    /// <summary>
    /// Custom component for displaying calendar events.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaCalendar : RefreshView
    {
        #region fields

        /// <summary>
        /// Semaphore to serialize calendar updates.
        /// </summary>
        private readonly SemaphoreSlim _calendarUpdateSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Layout settings built from UserSettings.Current (hour range, rows per hour in Step, row
        /// height) plus the column width and colour set on each build; shared with AgendaSlotHelper
        /// and every positioned AgendaSlot.
        /// </summary>
        private readonly AgendaInfoModel _agendaInfo;

        /// <summary>
        /// The agenda view model.
        /// </summary>
        private AgendaViewModel _agendaViewModel;

        /// <summary>
        /// Background CalendarRow cells per day-column index, kept across refreshes so a column
        /// that reappears reuses its cells instead of creating Step × hours new ones.
        /// </summary>
        private readonly Dictionary<int, IEnumerable<View>> _calendarCells = new Dictionary<int, IEnumerable<View>>();

        /// <summary>
        /// Pool of AgendaSlot views taken off the grid by BuildAgenda; BuildAgendaSlots pops from
        /// it before creating a new slot.
        /// </summary>
        private readonly Stack<AgendaSlot> _agendaSlotStack = new Stack<AgendaSlot>();

        /// <summary>
        /// Slots of the current build per day-column index, replaced by a fresh dictionary on each
        /// BuildAgenda; a day without appointments gets no entry.
        /// </summary>
        private Dictionary<int, IList<AgendaSlot>> _agendaSlotCells = new Dictionary<int, IList<AgendaSlot>>();
        
        /// <summary>
        /// Every slot currently placed on the grid; null when no days are shown, which the colour
        /// handler and BuildAgenda handle with null-conditional access.
        /// </summary>
        private List<AgendaSlot> _agendaSlots;

        private bool _isInitialized;

        /// <summary>
        /// Day-column count of the last agenda build; BuildGrid compares the new count against it
        /// before BuildAgenda overwrites it, so there it still holds the previous value.
        /// </summary>
        private int _currentColCount;

        /// <summary>
        /// Set once the hour rows and first-column labels exist; it is never reset, so they are
        /// built only on the first BuildGrid.
        /// </summary>
        private bool _isCalendarGridInitialized;

        #endregion

        #region properties

        /// <summary>
        /// The appointments info bindable property.
        /// </summary>
        public static readonly BindableProperty AppointmentsInfoProperty = BindableProperty.Create(nameof(AppointmentsInfo), typeof(IList<AgendaDayModel>), typeof(AgendaCalendar), null, BindingMode.OneWay);

        /// <summary>
        /// The date bindable property.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(AgendaCalendar), default(DateTime), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the appointments info of this component.
        /// </summary>
        /// <value>The appointments info source.</value>
        public IList<AgendaDayModel> AppointmentsInfo
        {
            get => (IList<AgendaDayModel>)GetValue(AppointmentsInfoProperty);
            set
            {
                // Skips SetValue and the extra notification when the new list equals the current
                // one.
                if (Equals(AppointmentsInfo, value))
                    return;

                SetValue(AppointmentsInfoProperty, value);
                // Receives "AppointmentsInfo" through the caller-member-name default, which the
                // override below turns into a Refresh.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the date of the first day which appointments are shown.
        /// </summary>
        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set
            {
                if (DateTime.Equals(Date, value))
                    return;

                SetValue(DateProperty, value);
                OnPropertyChanged();
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Raised with the appointment when a positioned slot is clicked, forwarded through
        /// AgendaSlotOnClicked.
        /// </summary>
        public event EventHandler<TimeAppointment> AppointmentClicked;

        /// <summary>
        /// Raised when a time cell is tapped, carrying the day's date plus the cell's hour and
        /// minute.
        /// </summary>
        public event EventHandler<DateTime> RowClicked;

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="AgendaCalendar" /> class.
        /// </summary>
        public AgendaCalendar()
        {
            InitializeComponent();
            var userSettings = UserSettings.Current;
            _agendaInfo = new AgendaInfoModel(userSettings);
            // Height covers every row of the hour range plus a fixed 140; e.g. RowHeight 20, Step
            // 4 and hours 8 to 18 give 20 × 4 × 10 + 140 = 940.
            CalendarGrid.HeightRequest = _agendaInfo.RowHeight * _agendaInfo.Step * (_agendaInfo.EndHour - _agendaInfo.StartHour) + 140;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaches from the previous view model so a replaced context no longer recolours this
            // calendar.
            if (_agendaViewModel != null)
                _agendaViewModel.PropertyChanged -= AgendaViewModelOnPropertyChanged;

            // BuildAgenda later reads AgendaColor from the instance kept here, so the context must
            // be an AgendaViewModel before appointments are assigned.
            if (BindingContext is AgendaViewModel vm)
            {
                _agendaViewModel = vm;
                vm.PropertyChanged += AgendaViewModelOnPropertyChanged;
            }
        }

        private async void AgendaViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof yields "AgendaColor"; every other view model change is ignored.
            if (e.PropertyName != nameof(_agendaViewModel.AgendaColor))
                return;

            // Shares the semaphore with Refresh so recolouring never walks _agendaSlots while
            // BuildAgenda is replacing it.
            await _calendarUpdateSemaphore.WaitAsync();
            try
            {
                if (_agendaSlots?.Any() == true)
                {
                    foreach (var slot in _agendaSlots)
                    {
                        slot.SetColors(_agendaViewModel.AgendaColor);
                    }
                }
            }
            finally
            {
                _calendarUpdateSemaphore.Release();
            }
        }

        #region events handling

        /// <inheritdoc />
        protected override async void OnPropertyChanged(string propertyName = null)
        {
            // The caller returns at the first await, and this control's own PropertyChanged
            // notification is raised only after Refresh finishes.
            switch (propertyName)
            {
                case nameof(AppointmentsInfo):
                    await Refresh();
                    break;
                // Width changes cause no rebuild; column widths are computed only during a build.
                case nameof(Width):
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        #endregion
        #region methods

        /// <summary>
        /// Refresh the agenda.
        /// </summary>
        private async Task Refresh()
        {
            try
            {
                // The finally block releases the semaphore and hides the indicator even when
                // building throws.
                await _calendarUpdateSemaphore.WaitAsync();
                ActivityIndicator.IsVisible = true;
                // BuildGrid must run first because it relies on _currentColCount still holding the
                // previous build's count, which BuildAgenda then replaces.
                await BuildGrid(_agendaInfo.StartHour, _agendaInfo.EndHour);
                await BuildAgenda();
            }
            finally
            {
                _calendarUpdateSemaphore.Release();
                ActivityIndicator.IsVisible = false;
            }
        }

        /// <summary>
        /// Builds the grid.
        /// </summary>
        private async Task BuildGrid(int startHour, int endHour)
        {
            _agendaInfo.StartHour = startHour;
            _agendaInfo.EndHour = endHour;
            var hourCount = endHour - startHour;
            // One column per day; a null list gives 0, which leaves only the hour column.
            var colCount = AppointmentsInfo?.Count ?? 0;
            // Runs before the Task.Run block sets _isCalendarGridInitialized, so on the first call
            // the hour rows are added too.
            DefineRowsAndColumns(hourCount, colCount);
            var viewsToAdd = new List<View>();
            var viewsToRemove = new List<View>();
            // Views are only constructed and collected on the worker; the grid itself is changed
            // after the await.
            await Task.Run(() =>
            {
                if (!_isCalendarGridInitialized)
                {
                    var firstColViews = BuildFirstColumnCells(hourCount);
                    viewsToAdd.AddRange(firstColViews);
                    _isCalendarGridInitialized = true;
                }
                // Growing returns cells for every column up to colCount, cached ones included;
                // going from 2 to 5 days yields two cached lists plus three new ones.
                if (colCount > _currentColCount)
                {
                    var colViews = BuildColumnsCells(hourCount);
                    viewsToAdd.AddRange(colViews);
                }
                else if (colCount < _currentColCount)
                {
                    // Shrinking from 5 to 3 days collects the cells of columns 3 and 4, which stay
                    // in _calendarCells for later reuse.
                    for (var i = colCount; i < _currentColCount; i++)
                    {
                        if (_calendarCells.TryGetValue(i, out var views))
                        {
                            viewsToRemove.AddRange(views);
                        }
                    }
                }
            });
            CalendarGrid.RemoveAndAddRange(viewsToRemove, viewsToAdd, true);
        }

        /// <summary>
        /// Adds Step rows per hour only on the first build, e.g. 10 hours with Step 4 give 40 rows;
        /// columns are rebuilt every time as a 55-unit hour column plus one equal star column per
        /// day, matching the 55 subtracted in GetColumnWidth.
        /// </summary>
        private void DefineRowsAndColumns(int hourCount, int colCount)
        {
            if (!_isCalendarGridInitialized)
            {
                for (var i = 0; i < hourCount; i++)
                {
                    for (var j = 0; j < _agendaInfo.Step; j++)
                    {
                        CalendarGrid.RowDefinitions.Add(new RowDefinition { Height = _agendaInfo.RowHeight });
                    }
                }
            }

            CalendarGrid.ColumnDefinitions.Clear();
            CalendarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 55 });

            for (var i = 0; i < colCount; i++)
            {
                CalendarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
        }

        /// <summary>
        /// For each hour, a white BoxView spans that hour's Step rows in column 0 and a "H:00"
        /// label sits in its first row; StartHour 8, Step 4 and i = 2 give "10:00" at row 8.
        /// </summary>
        private List<View> BuildFirstColumnCells(int hourCount)
        {
            var result = new List<View>();

            for (var i = 0; i < hourCount; i++)
            {
                var hourLabel = new Label
                {
                    Text = (i + _agendaInfo.StartHour).ToString("0") + ":00",
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(5, 0),
                    TextColor = MaterialHelper.EnumToColor(MaterialColorEnum.Grey600)
                };

                var leftRow = new BoxView { BackgroundColor = Color.White };
                Grid.SetRow(leftRow, i * _agendaInfo.Step);
                Grid.SetColumn(leftRow, 0);
                Grid.SetRowSpan(leftRow, _agendaInfo.Step);

                result.Add(leftRow);

                Grid.SetRow(hourLabel, i * _agendaInfo.Step);
                Grid.SetColumn(hourLabel, 0);

                result.Add(hourLabel);
            }

            return result;
        }

        private List<View> BuildColumnsCells(int hourCount)
        {
            // BuildGrid calls this only when the day count exceeds the previous one, so the list
            // is non-null here.
            var colCount = AppointmentsInfo.Count;

            var views = new List<View>();

            for (var i = 0; i < colCount; i++)
            {
                if (_calendarCells.TryGetValue(i, out var calendarRows))
                {
                    views.AddRange(calendarRows);
                    continue;
                }

                var calendarRowList = new List<View>();
                for (var j = 0; j < hourCount; j++)
                {
                    for (var k = 0; k < _agendaInfo.Step; k++)
                    {
                        // j × Step + k numbers the cells top to bottom, and the column is i + 1
                        // because grid column 0 holds the hours; Minute splits the hour evenly, so
                        // Step 4 and k = 3 give 45.
                        var calendarRow = new CalendarRow(new AgendaSlotInfo((j * _agendaInfo.Step + k), i + 1)
                        {
                            Hour = _agendaInfo.StartHour + j,
                            Minute = k * 60 / _agendaInfo.Step
                        });
                        calendarRow.Tapped += CalendarRowOnTapped;
                        views.Add(calendarRow);
                        calendarRowList.Add(calendarRow);
                    }
                }
                _calendarCells.Add(i, calendarRowList);
            }

            return views;
        }

        private void CalendarRowOnTapped(object sender, AgendaSlotInfo e)
        {
            // e.Column is a grid column, so e.Column - 1 is the day index; the guard ignores taps
            // on cached cells whose day is no longer in the list.
            if (AppointmentsInfo == null || AppointmentsInfo.Count <= e.Column - 1)
                return;

            var date = AppointmentsInfo[e.Column - 1].Date.Date;
            // Column 2 with Hour 9 and Minute 30 yields the second day's date at 09:30, its own
            // time of day dropped by .Date.
            date = date.AddHours(e.Hour).AddMinutes(e.Minute);

            RowClicked?.Invoke(sender, date);
        }

        /// <summary>
        /// Adjusts slots to a new day count without a full rebuild: kept columns get the new width,
        /// added columns get built or recorded slots, and dropped columns have their slots taken
        /// off the grid; it returns early when the count is unchanged or there are no days.
        /// </summary>
        private async Task UpdatedAgenda()
        {
            var colCount = AppointmentsInfo.Count;

            if (colCount == _currentColCount || AppointmentsInfo?.Any() != true)
                return;

            // The width depends on the day count, so kept slots need UpdateWidth as well.
            var columnWidth = GetColumnWidth(colCount);
            _agendaInfo.ColumnWidth = columnWidth;
            
            var views = new List<AgendaSlot>();
            var viewsToUpdate = new List<AgendaSlot>();

            await Task.Run(() =>
            {
                if (colCount > _currentColCount)
                {
                    for (var i = 0; i < _currentColCount; i++)
                    {
                        if (_agendaSlotCells.TryGetValue(i, out var slots))
                        {
                            viewsToUpdate.AddRange(slots);
                        }
                    }

                    for (var i = _currentColCount; i < colCount; i++)
                    {
                        IEnumerable<AgendaSlot> slots;

                        // Reuses slots of a column still recorded in _agendaSlotCells; otherwise
                        // BuildAgendaSlots creates and records them.
                        if (!_agendaSlotCells.TryGetValue(i, out var slotsList))
                            slots = BuildAgendaSlots(i);
                        else
                            slots = slotsList;

                        views.AddRange(slots);
                    }
                }
                else if (colCount < _currentColCount)
                {
                    for (var i = 0; i < colCount; i++)
                    {
                        if (_agendaSlotCells.TryGetValue(i, out var slots))
                        {
                            viewsToUpdate.AddRange(slots);
                        }
                    }

                    // Slots of dropped columns leave the grid but stay in _agendaSlotCells, so a
                    // later growth can re-add them.
                    for (var i = colCount; i < _currentColCount; i++)
                    {
                        if (_agendaSlotCells.TryGetValue(i, out var slots))
                        {
                            views.AddRange(slots);
                        }
                    }
                }
            });

            if (viewsToUpdate.Any())
            {
                viewsToUpdate.ForEach(x =>
                {
                    x.UpdateWidth(columnWidth);
                });
            }
            if (colCount > _currentColCount)
            {
                CalendarGrid.AddRange(views.Cast<View>().ToList());
            }
            else if (colCount < _currentColCount)
            {
                CalendarGrid.RemoveRange(views.Cast<View>().ToList());
            }

            // Recorded last so the comparisons above use the previous count.
            _currentColCount = colCount;
        }

        /// <summary>
        /// Full rebuild of the appointment layer: current slots are pushed onto the pool and
        /// removed from the grid, the per-column map is reset, then slots are built for all days.
        /// </summary>
        private async Task BuildAgenda()
        {
            var agendaSlotsView = _agendaSlots?.Cast<View>().ToList();
            _agendaSlots?.ForEach(x =>
            {
                _agendaSlotStack.Push(x);
            });
            _agendaSlotCells = new Dictionary<int, IList<AgendaSlot>>();
            CalendarGrid.RemoveRange(agendaSlotsView);

            // cleaning and resetting properties
            if (AppointmentsInfo?.Any() != true)
            {
                // With no days nothing is rebuilt; the pooled slots stay available for the next
                // refresh.
                _currentColCount = 0;
                _agendaSlots = null;
                return;
            }

            _agendaSlots = new List<AgendaSlot>();
            await Task.Run(() =>
            {
                var colCount = AppointmentsInfo.Count;
                var columnWidth = GetColumnWidth(colCount);
                _agendaInfo.ColumnWidth = columnWidth;
                // Reads the colour from the bound view model, so _agendaViewModel must be set by
                // now.
                _agendaInfo.AgendaColor = _agendaViewModel.AgendaColor;
                for (var i = 0; i < colCount; i++)
                {
                    BuildAgendaSlots(i);
                }
                _currentColCount = colCount;
            });
            CalendarGrid.AddRange(_agendaSlots.Cast<View>().ToList());
            // Keeps Refresh, and with it the semaphore and the visible ActivityIndicator, held for
            // another second after the slots are added.
            await Task.Delay(1000);
        }

        private IEnumerable<AgendaSlot> BuildAgendaSlots(int i)
        {
            var result = new List<AgendaSlot>();
            var day = AppointmentsInfo[i];

            // A day without appointments returns an empty list and gets no _agendaSlotCells entry.
            if (day.Appointments?.Any() != true)
                return result;

            var agendaSlotHelper = new AgendaSlotHelper(_agendaInfo);
            var wrapper = agendaSlotHelper.ComputeTimeSlotsForDay(day.Appointments);
            // Positions are computed onto the same wrapper before its TimeSlotModels are read
            // below.
            agendaSlotHelper.ComputeSlotPosition(wrapper);

            foreach (var appointment in wrapper.TimeSlotModels)
            {
                // Only the start hour is compared, so with StartHour 8 an appointment at 7:45 is
                // skipped while one at 8:00 is placed.
                if (appointment.Appointment.StartDateTime.Hour >= _agendaInfo.StartHour)
                {
                    var agendaSlot = _agendaSlotStack.Count > 0 ? _agendaSlotStack.Pop() : new AgendaSlot();
                    agendaSlot.Position(appointment, _agendaInfo, i);
                    // Removing before adding keeps a recycled slot from raising AppointmentClicked
                    // once per earlier use.
                    agendaSlot.Clicked -= AgendaSlotOnClicked;
                    agendaSlot.Clicked += AgendaSlotOnClicked;
                    result.Add(agendaSlot);
                }
            }

            _agendaSlots.AddRange(result);
            // Dictionary.Add throws on a duplicate key; callers reach here only for a column not
            // yet in the map.
            _agendaSlotCells.Add(i, result);

            return result;
        }

        private double GetColumnWidth(int colCount)
        {
            // Subtracts the 55-unit hour column and 2 more, then splits evenly; Width 400 with 3
            // days gives 343 / 3 ≈ 114.3, and with no days the whole remainder is returned.
            if (colCount > 0)
                return (Width - 55 - 2) / colCount;

            return Width - 55 - 2;
        }

        /// <summary>
        /// Occurs when agenda slot is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TimeAppointment"/> appointment.</param>
        private void AgendaSlotOnClicked(object sender, TimeAppointment e)
        {
            AppointmentClicked?.Invoke(sender, e);
        }

        /// <summary>
        /// Scrolls the scrollview to a specific time.
        /// </summary>
        public async Task ScrollToFirst()
        {
            if (AppointmentsInfo?.Any() != true || !AppointmentsInfo.SelectMany(x => x.Appointments).Any())
                return;

            // Uses the same start-hour filter as BuildAgendaSlots, so the target is an appointment
            // that is actually drawn.
            var visibleAppointments = AppointmentsInfo.SelectMany(x => x.Appointments).Where(x => x.StartDateTime.Hour >= _agendaInfo.StartHour).ToList();
            if (!visibleAppointments.Any())
                return;

            var minAppoint = visibleAppointments.Min(x => x.StartDateTime);
            // Whole hours between the range start and the earliest appointment; one in the first
            // hour gives 0 and no scroll.
            var result = minAppoint.Hour - _agendaInfo.StartHour;

            if (result <= 0)
                return;

            // Each hour spans Step rows of RowHeight + 1; StartHour 8, earliest 10:15, RowHeight
            // 20 and Step 4 scroll to 2 × 21 × 4 = 168, without animation.
            await ScrollView.ScrollToAsync(0, result * (_agendaInfo.RowHeight + 1) * _agendaInfo.Step, false);
        }

        #endregion
    }
}
