/*
 * Describes one appointment status entry with its label, badge color and selection flag. Each
 * setter returns early when the value is unchanged; otherwise it stores the value and raises a
 * property change. Bound views therefore refresh only on real changes.
 */
using System;
using LannoTix.Models.Enums;
using LannoTix.ViewModels;
using Xamarin.Forms;

namespace LannoTix.Models.Local
{
    public class CalendarStatisticType : ViewModelBase
    {
        /// <summary>
        /// The constructor assigns through the properties, so setting each of the three values runs
        /// its setter and raises a change event.
        /// </summary>
        public CalendarStatisticType(AppointmentStatus appointmentStatus, string label, Color badgeColor)
        {
            this.AppointmentStatus = appointmentStatus;
            this.Label = label;
            this.BadgeColor = badgeColor;
        }

        private AppointmentStatus _appointmentStatus;
        public AppointmentStatus AppointmentStatus
        {
            get => _appointmentStatus;
            set
            {
                if (_appointmentStatus == value)
                {
                    return;
                }
                _appointmentStatus = value;
                RaisePropertyChanged(nameof(this.AppointmentStatus));
            }
        }

        private string _label;
        public string Label
        {
            get => _label;
            set
            {
                // Ordinal comparison treats a case change as a real change: "Done" to "done"
                // raises an event. Two nulls count as equal and raise nothing.
                if (string.Equals(_label, value, StringComparison.Ordinal))
                {
                    return;
                }
                _label = value;
                RaisePropertyChanged(nameof(this.Label));
            }
        }

        private Color _badgeColor;
        public Color BadgeColor
        {
            get => _badgeColor;
            set
            {
                // Color is compared by value, so assigning an equal color raises no event.
                if (_badgeColor == value)
                {
                    return;
                }
                _badgeColor = value;
                RaisePropertyChanged(nameof(this.BadgeColor));
            }
        }

        /// <summary>
        /// The constructor does not set this, so every instance starts unselected.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                RaisePropertyChanged(nameof(this.IsSelected));
            }
        }
    }
}
