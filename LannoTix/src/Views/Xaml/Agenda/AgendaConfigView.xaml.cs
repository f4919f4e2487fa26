/*
 * Shows a calendar above the agenda settings and keeps it tied to the shared agenda view model.
 * The constructor subscribes to the view model's change notifications, builds the calendar and
 * places it at the top of the layout. Whenever the calendar refreshes, it loads that month's
 * statistics from the appointment repository. Picking a date, or pressing the button, closes the
 * view. OnClose removes the view model subscription.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Forms.Core.Views.Utils;
using Mobile.Forms.Core.Views.UserControls;
using LannoTix.Repositories;
using LannoTix.ViewModels.Agenda;
using LannoTix.Views.Xaml.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaConfigView
    {
        private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
        private readonly AgendaViewModel _agendaViewModel;
        /// <summary>
        /// Assigned inside InitializeCalendar and again by the constructor with the same instance.
        /// </summary>
        private CalendarView _calendarWithStatistics;

        public AgendaConfigView(AgendaViewModel agendaViewModel)
        {
            _agendaViewModel = agendaViewModel;
            // Stays subscribed until OnClose removes the handler.
            agendaViewModel.PropertyChanged += AgendaViewModelOnPropertyChanged;
            BindingContext = agendaViewModel;
            InitializeComponent();

            _calendarWithStatistics = InitializeCalendar();
            // Index 0 puts the calendar ahead of the children declared in XAML.
            StackLayout.Children.Insert(0, _calendarWithStatistics);

        }

        private async void AgendaViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AgendaViewModel.AgendaNavigationBarStats))
            {
                // Only a change to AgendaNavigationBarStats triggers a refresh; other property
                // changes are ignored.
                await _calendarWithStatistics.RefreshStatistics(_agendaViewModel.AgendaNavigationBarStats);
            }
        }


        private CalendarView InitializeCalendar()
        {
            _calendarWithStatistics = new CalendarView() { BindingContext = _agendaViewModel };
            _calendarWithStatistics.BeforeRefreshing += (calendar, date) =>
            {
                var statisticsTask = _appointmentRepository.MonthStatistics(date, calendar.SelectedStatisticType, _agendaViewModel.UserId);
                // Blocks until the repository returns, so Statistics is set before the calendar
                // redraws.
                statisticsTask.Wait();
                _calendarWithStatistics.Statistics = statisticsTask.Result;
            };
            _calendarWithStatistics.SetBinding(CalendarView.CurrentDateProperty, nameof(AgendaViewModel.CurrentDate));
            _calendarWithStatistics.DateSelected += CalendarWithStatisticsOnDateSelected;
            // On iOS only the left edge gets 10; elsewhere both left and right get 10, with no
            // vertical margin.
            _calendarWithStatistics.Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(10, 0, 0, 0) : new Thickness(10, 0);
            return _calendarWithStatistics;
        }

        private async void CalendarWithStatisticsOnDateSelected(CalendarView calendar, bool hasSelectedDate, DateTime date)
        {
            // A notification without a selected date is ignored.
            if (!hasSelectedDate)
            {
                return;
            }

            // The agenda moves to the date before the view closes.
            await _agendaViewModel.NavigateToDate(date);
            await OnClose();
        }

        private async void Button_OnClicked(object sender, EventArgs e)
        {
            // The tap animation finishes before the view closes.
            await sender.TapButtonAnimation();
            await OnClose();
        }

        protected override Task OnClose()
        {
            _agendaViewModel.PropertyChanged -= AgendaViewModelOnPropertyChanged;
            return base.OnClose();
        }

    }
}
