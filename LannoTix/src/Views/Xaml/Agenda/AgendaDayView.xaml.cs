/*
 * Hosts the agenda calendar under a stats panel whose columns are rebuilt, one header per day,
 * whenever the calendar reports a new AppointmentsInfo. Calendar taps navigate through ParentPage:
 * an appointment pushes its details page, an empty row pushes a modal for a new slot at that time.
 * ParentPage has to be set before any tap, and row taps also need an AgendaViewModel as
 * BindingContext.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Models.Local;
using LannoTix.ViewModels.Agenda;
using LannoTix.Views.PagesBase;
using LannoTix.Views.Xaml.Agenda.Header;
using LannoTix.Views.Xaml.AppointmentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda
{
    /// <summary>
    /// The agenda of the shown days: a stats panel (one header per day) above the calendar. Taps
    /// on a slot or an empty row navigate from ParentPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaDayView
    {
        public AgendaDayView()
        {
            InitializeComponent();
            Calendar.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(AgendaCalendar.AppointmentsInfo))
                {
                    Refresh();
                }
            };
        }

        public Page ParentPage { get; set; }

        /// <summary>
        /// Rebuilds the per-day headers from the calendar's days.
        /// </summary>
        public void Refresh()
        {
            // Children and columns are cleared before anything else, so a null or shorter day list
            // leaves no stale headers behind.
            StatsPanel.Children.Clear();
            StatsPanel.ColumnDefinitions.Clear();
            var days = Calendar.AppointmentsInfo;
            if (days == null)
            {
                return;
            }

            for (var i = 0; i < days.Count; i++)
            {
                var header = new AgendaHeaderView();
                header.SetInfo(days[i]);
                // Every day gets an equal star column; with 3 days each header takes a third of
                // the width, header i sitting in column i of row 0.
                StatsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                StatsPanel.Children.Add(header, i, 0);
            }
        }

        public async Task ShowStatsPanel(bool show, bool animate)
        {
            // The panel is made visible before the fade so a fade-in can be seen; at the end
            // visibility matches show, so a hidden panel takes no space.
            StatsPanel.IsVisible = true;
            if (animate)
            {
                await StatsPanel.FadeTo(show ? 1 : 0, 250);
            }

            StatsPanel.Opacity = show ? 1 : 0;
            StatsPanel.IsVisible = show;
        }

        private async void Calendar_OnAppointmentClicked(object sender, TimeAppointment e)
        {
            // An appointment without a patient passes 0 as the patient id.
            await ParentPage.Navigation.PushAsync(new AppointmentTabbedView(e.Id, e.PatientId ?? 0));
        }

        private async void Calendar_OnRowClicked(object sender, DateTime e)
        {
            await ParentPage.Navigation.PushModalAsync(new NavigationPageBase(new NewSlotDispatcher(e, ((AgendaViewModel)BindingContext).UserId)));
        }
    }
}
