/*
 * Exposes agenda display settings for binding, and reads and writes each value straight through to
 * the UserSettings.Current instance. Every setter skips unchanged values, writes the setting,
 * calls Save and raises PropertyChanged, so each change is persisted at once. Picker properties
 * map a stored integer to one of the fixed PickerItem lists. When the stored number is not in the
 * list, they fall back to the first item or to the nearest key. Verify is a separate pass that
 * repairs an inverted hour range and day counts below one, then saves.
 */
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Models;
using Mobile.Forms.Core;
using LannoTix.Models.Local;

namespace LannoTix.ViewModels.Parameters
{
    public class AgendaParametersViewModel : PageViewModelBase
    {
        /// <summary>
        /// Captured once in the constructor. All getters read live from this object, so changes
        /// made to it elsewhere show up on the next read.
        /// </summary>
        private readonly UserSettings _userSettings;
        private readonly List<PickerItem<int>> _lineHeights;


        /// <summary>
        /// Keys are numbers of days shown. The first item, 1 day, is the fallback for both
        /// day-count pickers.
        /// </summary>
        public List<PickerItem<int>> AgendaDaySelection { get; } = new List<PickerItem<int>>()
        {
            new PickerItem<int>(1, "un jour"), 
            new PickerItem<int>(3, "3 jours"),
            new PickerItem<int>(5, "semaine de travail"),
            new PickerItem<int>(6, "semaine de 6 jours"),
            new PickerItem<int>(7, "semaine"),

        };
        public AgendaParametersViewModel()
        {
            _userSettings = UserSettings.Current;
            // Source list for AgendaLineHeight, which reads this field and not the LineHeights
            // property.
            _lineHeights = new List<PickerItem<int>>() {
                new PickerItem<int>(20, "Très petite"),
                new PickerItem<int>(30, "Petite"),
                new PickerItem<int>(40, "Normale"),
                new PickerItem<int>(60, "Moyenne"),
                new PickerItem<int>(80, "Grande"),
            };
            LineHeights = _lineHeights;
            // Each key times the minutes in its label makes 60, so keys count slots per hour; for
            // example, key 4 pairs with 15-minute slots.
            AgendaSteps = new List<PickerItem<int>>() {
                new PickerItem<int>(2, "2 créneaux de 30 min"),
                new PickerItem<int>(3, "3 créneaux de 20 min"),
                new PickerItem<int>(4, "4 créneaux de 15 min"),
                new PickerItem<int>(6, "6 créneaux de 10 min"),
                new PickerItem<int>(10, "10 créneaux de 6 min"),
                new PickerItem<int>(12, "12 créneaux de 5 min"),
            };
        }

        private List<PickerItem<int>> _lineHeights2;

        public List<PickerItem<int>> LineHeights
        {
            get => _lineHeights2;
            set
            {
                if (LineHeights == value)
                    return;

                _lineHeights2 = value;
                RaisePropertyChanged(nameof(LineHeights));
            }
        }

        private List<PickerItem<int>> _agendaSteps;

        public List<PickerItem<int>> AgendaSteps
        {
            get => _agendaSteps;
            set
            {
                if (AgendaSteps == value)
                    return;

                _agendaSteps = value;
                // AgendaStep is derived from this list, so its binding is refreshed as well.
                RaisePropertyChanged(nameof(AgendaStep));
                RaisePropertyChanged(nameof(AgendaSteps));
            }
        }

        public bool HideAvailableAppointments
        {
            get => _userSettings.HideAvailableAppointments;
            set
            {
                if (HideAvailableAppointments == value)
                    return;

                _userSettings.HideAvailableAppointments = value;
                _userSettings.Save();
                RaisePropertyChanged(nameof(HideAvailableAppointments));
            }
        }
        public bool HideCancelledAppointments
        {
            get => _userSettings.HideCancelledAppointments;
            set
            {
                if (HideCancelledAppointments == value)
                    return;

                _userSettings.HideCancelledAppointments = value;
                _userSettings.Save();
                RaisePropertyChanged(nameof(HideCancelledAppointments));
            }
        }
        public bool HidePhysicianNotifications
        {
            get => _userSettings.HidePhysicianNotifications;
            set
            {
                if (HidePhysicianNotifications == value)
                    return;

                _userSettings.HidePhysicianNotifications = value;
                _userSettings.Save();
                RaisePropertyChanged(nameof(HidePhysicianNotifications));
            }
        }

        public PickerItem<int> AgendaDayCountPortrait
        {
            // A stored count with no matching key, such as 4, falls back to the first item, 1 day.
            // The setter stores only value.Key.
            get => AgendaDaySelection.FirstOrDefault(x=>x.Key == _userSettings.AgendaDayCountPortrait) ?? AgendaDaySelection.First();
            set
            {
                if (Equals(AgendaDayCountPortrait, value))
                    return;

                _userSettings.AgendaDayCountPortrait = value.Key;
                _userSettings.Save();
                RaisePropertyChanged(nameof(AgendaDayCountPortrait));
            }
        }
        public PickerItem<int> AgendaDayCountLandscape
        {
            get => AgendaDaySelection.FirstOrDefault(x => x.Key == _userSettings.AgendaDayCountLandscape) ?? AgendaDaySelection.First();
            set
            {
                if (Equals(AgendaDayCountLandscape, value))
                    return;

                _userSettings.AgendaDayCountLandscape = value.Key;
                _userSettings.Save();
                RaisePropertyChanged(nameof(AgendaDayCountLandscape));
            }
        }

        public int AgendaStartHour
        {
            get => _userSettings.AgendaStartHour;
            set
            {
                if (AgendaStartHour == value)
                    return;

                // Clamps into 0..23: -3 stores 0, and 24 or 30 stores 23. The equality check above
                // compares the raw value, so setting 30 while 23 is stored still saves and raises.
                if (value < 0)
                {
                    _userSettings.AgendaStartHour = 0;
                }
                else if (value >= 24)
                {
                    _userSettings.AgendaStartHour = 23;
                }
                else
                {
                    _userSettings.AgendaStartHour = value;
                }
                _userSettings.Save();
                RaisePropertyChanged(nameof(AgendaStartHour));
            }
        }

        public int AgendaEndHour
        {
            get => _userSettings.AgendaEndHour;
            set
            {
                if (AgendaEndHour == value)
                    return;

                // Uses the same 0..23 clamp as AgendaStartHour. Start and end are not compared
                // here; Verify handles that.
                if (value < 0)
                {
                    _userSettings.AgendaEndHour = 0;
                }
                else if (value >= 24)
                {
                    _userSettings.AgendaEndHour = 23;
                }
                else
                {
                    _userSettings.AgendaEndHour = value;
                }

                _userSettings.Save();
                RaisePropertyChanged(nameof(AgendaEndHour));
            }
        }

        public PickerItem<int> AgendaLineHeight
        {
            // Picks the item whose key is nearest the stored height. A stored 50 gives distances
            // 30, 20, 10, 10 and 30; OrderBy keeps list order on ties, so 40 wins over 60. A
            // stored 100 gives 80.
            get => _lineHeights.OrderBy(x=>System.Math.Abs(x.Key - _userSettings.AgendaLineHeight)).FirstOrDefault();
            set
            {
                if (Equals(AgendaLineHeight, value))
                    return;

                // A null selection leaves the setting untouched, but PropertyChanged still fires,
                // so the view re-reads the nearest item.
                if (value != null)
                {
                    _userSettings.AgendaLineHeight = value.Key;
                    _userSettings.Save();
                }
                RaisePropertyChanged(nameof(AgendaLineHeight));
            }
        }
        public PickerItem<int> AgendaStep
        {
            // Returns the item nearest the stored step. A stored 5 ties between 4 and 6 and picks
            // 4, the earlier item; a stored 0 picks 2.
            get => AgendaSteps.OrderBy(x => System.Math.Abs(x.Key - _userSettings.AgendaStep)).FirstOrDefault();
            set
            {
                if (Equals(AgendaStep, value))
                    return;

                if (value != null)
                {
                    _userSettings.AgendaStep = value.Key;
                    _userSettings.Save();
                }
                RaisePropertyChanged(nameof(AgendaStep));
            }
        }

        /// <summary>
        /// No setter here calls this. The hour swap and the day-count floor of 1 are written
        /// straight to the settings without raising PropertyChanged, so bound views keep their old
        /// values until they re-read.
        /// </summary>
        public void Verify()
        {
            if (_userSettings.AgendaStartHour > _userSettings.AgendaEndHour)
            {
                // When start is after end, the two are swapped. For example, start 10 and
                // end 8 gives start 8 and end 10.
                var endHour = _userSettings.AgendaEndHour;
                _userSettings.AgendaEndHour = _userSettings.AgendaStartHour;
                _userSettings.AgendaStartHour = endHour;
            }

            if (_userSettings.AgendaDayCountPortrait < 1)
            {
                _userSettings.AgendaDayCountPortrait = 1;
            }
            if (_userSettings.AgendaDayCountLandscape < 1)
            {
                _userSettings.AgendaDayCountLandscape = 1;
            }
            _userSettings.Save();
        }
    }


}
