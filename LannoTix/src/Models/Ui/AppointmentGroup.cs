/*
 * Groups appointments for one date as a bindable view model and builds the summary text shown for
 * it. Appointments can only be replaced through Reset, so items are added to the list Reset
 * creates. SetDescription reads the IsSelected flags to choose between a free-slot summary and a
 * selected-appointment summary. Each setter stays silent when the value is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.ViewModels;

namespace LannoTix.Models.Ui
{
    public class AppointmentGroup : ViewModelBase
    {

        private DateTime _date;
        private int _count;
        private bool _hasSelected;
        private string _countDescription;
        private string _startHours;
        private List<Appointment> _appointments;

        public AppointmentGroup()
        {
            // Running Reset here means Appointments is never null.
            Reset();
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                if (DateTime.Equals(_date, value))
                    return;
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }

        public int Count
        {
            get => _count;
            set
            {
                if (_count == value)
                    return;
                _count = value;
                RaisePropertyChanged(nameof(Count));
            }
        }

        public string CountDescription
        {
            get => _countDescription;
            private set
            {
                if (value == _countDescription)
                    return;
                _countDescription = value;
                RaisePropertyChanged(nameof(CountDescription));
            }
        }

        public string StartHours
        {
            get => _startHours;
            set
            {
                if (string.Equals(_startHours, value, StringComparison.Ordinal))
                    return;
                _startHours = value;
                RaisePropertyChanged(nameof(StartHours));
            }
        }

        public bool HasSelected
        {
            get => _hasSelected;
            private set
            {
                if (value == _hasSelected)
                    return;
                _hasSelected = value;
                RaisePropertyChanged(nameof(HasSelected));
            }
        }

        public List<Appointment> Appointments
        {
            get => _appointments;
            private set
            {
                // List equality is by reference, so each new list from Reset raises a change.
                if (Equals(Appointments, value))
                    return;
                _appointments = value;
                RaisePropertyChanged(nameof(Appointments));
            }
        }

        public void Reset()
        {
            // Date, HasSelected, CountDescription and ShouldRemove keep their values through
            // Reset.
            Count = 0;
            StartHours = string.Empty;
            Appointments = new List<Appointment>();
        }

        public void UpdateUi()
        {
            // Notifies for these three properties unconditionally, unlike their setters, which
            // skip equal values.
            RaisePropertyChanged(() => CountDescription);
            RaisePropertyChanged(() => StartHours);
            RaisePropertyChanged(() => HasSelected);
        }
        
        public void SetDescription()
        {
            // selected is a deferred query; Any, Count and Select each evaluate it again against
            // the current IsSelected flags.
            var selected = Appointments.Where(x => x.IsSelected);

            if (!selected.Any())
            {
                HasSelected = false;
                
                // The text comes from Count, not from the list size. Any Count of 1 or less,
                // including 0, gives the singular text; Count 3 gives "3 créneaux libres".
                CountDescription = Count > 1 ? $"{Count} créneaux libres" : "1 créneau libre";
                // Aggregate without a seed throws InvalidOperationException when Appointments is
                // empty. Items at 09:00 and 09:30 give "09:00 09:30 ", with a trailing space.
                StartHours = Appointments.Select(x => x.StartDateTime.ToString("HH:mm ")).Aggregate((a, e) => a + e);
            }
            else
            {
                HasSelected = true;
                var countSelected = selected.Count();
                CountDescription = $"{countSelected} rendez-vous";
                // Here selected has at least one item, so Aggregate has something to join.
                StartHours = selected.Select(x => x.StartDateTime.ToString("HH:mm ")).Aggregate((a, e) => a + e);;
            }
        }

        /// <summary>
        /// ShouldRemove is only stored and notified; nothing in this class reads it.
        /// </summary>
        private bool shouldRemove;

        public bool ShouldRemove
        {
            get => shouldRemove;
            set
            {
                if (shouldRemove == value)
                    return;
                
                shouldRemove = value;
                RaisePropertyChanged(nameof(ShouldRemove));
            }
        }
    }
}
