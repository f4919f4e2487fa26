/*
 * Wraps one calendar date for binding, with a count in Stats, an appointment status, selection and
 * holiday flags, and whether the value came from the view model. Every settable property raises a
 * change notification only when its value actually changes. The date itself is fixed at
 * construction.
 */
using System;
using LannoTix.ViewModels;

namespace LannoTix.Models.Ui
{
    public class DateInfo : ViewModelBase
    {
        /// <summary>
        /// Omitting isFromViewModel gives true.
        /// </summary>
        public DateInfo(DateTime dateTime, bool isFromViewModel = true)
        {
            DateTime = dateTime;
            IsFromViewModel = isFromViewModel;
        }

        #region Public

        public bool IsFromViewModel
        {
            get => _isFromViewModel;
            set
            {
                if(value == _isFromViewModel)
                    return;

                _isFromViewModel = value;
                RaisePropertyChanged(nameof(IsFromViewModel));
            }
        }

        #endregion

        /// <summary>
        /// DateTime has only a getter, so showing a different date needs a new DateInfo.
        /// </summary>
        public DateTime DateTime { get; }

        private int _stats;
        public int Stats
        {
            get => _stats;
            set
            {
                if (_stats == value)
                    return;

                _stats = value;
                RaisePropertyChanged(nameof(Stats));
            }
        }

        private AppointmentStatus _appointmentStatus;
        public AppointmentStatus AppointmentStatus
        {
            get => _appointmentStatus;
            set
            {
                if (_appointmentStatus == value)
                    return;

                _appointmentStatus = value;
                RaisePropertyChanged(nameof(AppointmentStatus));
            }
        }

        private bool _isSelected;
        private bool _isFromViewModel;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        private bool _isHoliday;
        public bool IsHoliday
        {
            get => _isHoliday;
            set
            {
                if (_isHoliday == value)
                    return;

                _isHoliday = value;
                RaisePropertyChanged(nameof(IsHoliday));
            }
        }

        public override string ToString()
        {
            // Uses the current culture. Under an English culture, day 5 of month 3 falling on a
            // Wednesday, when selected, gives "Wed 5 03 Selected : True".
            return $"{DateTime:ddd d MM} Selected : {IsSelected}";
        }
    }
}
