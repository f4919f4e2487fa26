/*
 * Shows a summary header for one agenda day: appointment counts grouped by status, plus one
 * summary view per note. SetInfo fills it from an AgendaDayModel. It keeps that model so the
 * new-note button can open the note editor for the same date and user. The counts are exposed as
 * change-notifying properties and also written straight into the labels.
 */
using System;
using System.Linq;
using LannoTix.Models;
using LannoTix.Models.Local;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda.Header
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaHeaderView : Grid
    {
        /// <summary>
        /// Stays null until SetInfo runs, so NewNote_OnClicked does nothing before then.
        /// </summary>
        AgendaDayModel _model;

        public int AvailableCount
        {
            get => _availableCount;
            private set
            {
                // Skipping equal values means PropertyChanged fires only on a real change. The
                // other three count setters follow the same pattern.
                if (_availableCount == value)
                    return;

                _availableCount = value;
                OnPropertyChanged(nameof(AvailableCount));
            }
        }


        public int ToBeConfirmedCount
        {
            get => _toBeConfirmedCount;
            private set
            {
                if (_toBeConfirmedCount == value)
                    return;

                _toBeConfirmedCount = value;
                OnPropertyChanged(nameof(ToBeConfirmedCount));
            }
        }


        public int ConfirmedCount
        {
            get => _confirmedCount;
            private set
            {
                if (_confirmedCount == value)
                    return;

                _confirmedCount = value;
                OnPropertyChanged(nameof(ConfirmedCount));
            }
        }


        public int CancelledCount
        {
            get => _cancelledCount;
            private set
            {
                if (_cancelledCount == value)
                    return;

                _cancelledCount = value;
                OnPropertyChanged(nameof(CancelledCount));
            }
        }

        int _availableCount;
        int _toBeConfirmedCount;
        int _confirmedCount;
        int _cancelledCount;

        public AgendaHeaderView()
        {
            InitializeComponent();
        }

        public void SetInfo(AgendaDayModel model)
        {
            _model = model;

            // Private appointments are left out of all four counts, so they appear in none of the
            // header totals.
            this.AvailableCount = model.Appointments.Count(x => x.Status == AppointmentStatus.Available && x.IsPrivate == false);
            // ToBeCancelled appointments are counted together with ToBeConfirmed ones.
            this.ToBeConfirmedCount = model.Appointments.Count(x => (x.Status == AppointmentStatus.ToBeConfirmed || x.Status == AppointmentStatus.ToBeCancelled) && x.IsPrivate == false);
            this.ConfirmedCount = model.Appointments.Count(x => (x.Status == AppointmentStatus.Confirmed || x.Status == AppointmentStatus.Present || x.Status == AppointmentStatus.InWaitingRoow) && x.IsPrivate == false);
            this.CancelledCount = model.Appointments.Count(x => (x.Status == AppointmentStatus.Cancelled || x.Status == AppointmentStatus.Absent) && x.IsPrivate == false);

            // The labels are assigned directly, so they update only when SetInfo runs again.
            this.SlotsAvailable.Text = this.AvailableCount.ToString();
            this.SlotsToConfirm.Text = this.ToBeConfirmedCount.ToString();
            this.ConfirmedSlots.Text = this.ConfirmedCount.ToString();
            this.CancelledSlots.Text = this.CancelledCount.ToString();

            // Clearing first keeps repeated SetInfo calls from adding the same notes twice.
            this.Notes.Children.Clear();
            var count = model.Notes.Count();
            if (count > 0)
            {
                // One or two notes pass 2 to SetNote. Three or more pass 1, so a day with 3 notes
                // gives each view 1.
                var nb = count <= 2 ? 2 : 1;
                foreach (var note in model.Notes)
                {
                    var view = new NoteHeaderSummaryView();
                    view.SetNote(note, nb);
                    this.Notes.Children.Add(view);
                }
            }
        }

        async void NewNote_OnClicked(object sender, EventArgs e)
        {
            if (_model == null)
                return;
            // Awaiting the tap animation lets it finish before the editor page is pushed.
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.Notes.CreateOrUpdateNoteView(_model.Date, _model.UserId));
        }
    }
}
