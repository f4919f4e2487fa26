/*
 * Backs the SMS settings page, where most properties read and write UserSettings.Current directly
 * and save each change, so the page holds little state of its own. The constructor builds the
 * reminder trigger choices, decides whether SMS configuration is possible (Android and the SMS
 * app), and builds a SIM picker on devices with more than one SIM. Initialize must be awaited
 * after construction to build the per-physician SIM mapping from shared offices, and SaveSettings
 * later writes the edited mapping back. ActivateAutomaticReminders persists the reminder switch
 * and rolls it back if SMS permissions are refused, and Send pushes the device token.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.ViewModels;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using LannoTix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.ViewModels.Parameters
{
    public class SmsParametersViewModel : PageViewModelBase
    {
        #region Fields

        private readonly UserSettings _userSettings;

        #endregion

        #region Constructor

        public SmsParametersViewModel()
        {
            _userSettings = UserSettings.Current;
            // The value is copied into a field-backed property whose setter only notifies and does
            // not save. The stored setting is written by ActivateAutomaticReminders.
            IsAutoSmsReminderActivated = _userSettings.IsAutoSmsReminderActivated;

            Trigger = new List<PickerItem<MobileSmsTrigger>>
            {
                new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchTheDayBeforeAt19, "La veille avant 19h"),
                new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchTheDayBeforeFrom8, "La veille à partir de 8h"),
                new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchThe2DaysBeforeAt19, "2 jours avant"),
            };
            // First requires the saved trigger to be one of the three listed keys; otherwise it
            // throws InvalidOperationException.
            SelectedTrigger = Trigger.First(x => x.Key == _userSettings.MobileSmsTrigger);

            // This is set before the SIM block and before Initialize, because both depend on it.
            CanConfigureSms = Xamarin.Forms.Device.RuntimePlatform == "Android" && AppConfig.IsSmsApp;

            // When no bill reminder text is stored, it is seeded from the appointment reminder
            // text. Going through the property means the seeded text is also saved.
            if (string.IsNullOrEmpty(_userSettings.CustomSmsBillReminderText))
                CustomSmsBillReminderText = _userSettings.CustomSmsReminderText;

            if (CanConfigureSms)
            {
                // With one SIM or none, SimList stays null and HasManySim stays false, which keeps
                // ShowSimSelection false.
                var simCardCount = MobileUnity.Resolve<IDeviceSmsService>().NbSimCard();
                if (simCardCount > 1)
                {
                    HasManySim = true;
                    SimList = new List<PickerItem<int>>();
                    for (var i = 0; i < simCardCount; i++)
                    {
                        // Keys are zero-based indices and labels are one-based. With two SIMs the
                        // items are (0, "Sim 1") and (1, "Sim 2").
                        var pickerItem = new PickerItem<int>(i, "Sim " + (i + 1));
                        SimList.Add(pickerItem);

                        // The saved index is preselected. If it is out of range, no item is
                        // selected. The setter does not save again because the key already matches
                        // the stored index.
                        if (_userSettings.SelectedSim == i)
                        {
                            SelectedSim = pickerItem;
                        }
                    }
                }
            }
        }

        public async Task Initialize()
        {
            if (!CanConfigureSms)
                return;

            var sharedPhysicians = await MobileUnity.Resolve<OfficeRepository>().GetAllShared();
            var userSettings = UserSettings.Current;
            // When a stored list exists, that same list object is modified below rather than a
            // copy.
            var list = userSettings.SmsSimMapping ?? new List<SmsSimMapping>();
            foreach (var sharedPhysician in sharedPhysicians)
            {
                // Existing mappings are matched by ApplicationUserId and keep their other values.
                // A physician seen for the first time gets a new entry.
                var mapping = list.FirstOrDefault(x => x.ApplicationUserId == sharedPhysician.ApplicationUserId);
                if (mapping == null)
                {
                    mapping = new SmsSimMapping() { ApplicationUserId = sharedPhysician.ApplicationUserId, };
                    list.Add(mapping);
                }

                // Names are refreshed on every call in "Last First" order, so the sort below
                // orders by last name.
                mapping.FullName = sharedPhysician.LastName + " " + sharedPhysician.FirstName;
                mapping.HasManySim = HasManySim;
            }

            // Prunes entries whose physician is no longer shared. For example, stored A, B, C with
            // shared A, C, D becomes A, B, C, D after the loop and A, C, D after this line.
            list.RemoveAll(x => sharedPhysicians.All(y => y.ApplicationUserId != x.ApplicationUserId));
            userSettings.SmsSimMapping = list;
            userSettings.Save();

            // OrderBy builds a new list, but its items are the same objects held in the stored
            // list.
            SimMapping = list.OrderBy(x => x.FullName).ToList();
        }

        public void SaveSettings()
        {
            var userSettings = UserSettings.Current;

            // Replaces the stored list with the sorted list shown on the page, including any edits
            // made to its items.
            userSettings.SmsSimMapping = SimMapping;
            userSettings.Save();
        }

        private List<SmsSimMapping> _simMapping;
        public List<SmsSimMapping> SimMapping
        {
            get => _simMapping;

            set
            {
                if (Equals(SimMapping, value)) return;
                _simMapping = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// This computed property has no setter. It is notified from the HasManySim and
        /// SendOfficeReminder setters, which change its inputs.
        /// </summary>
        public bool ShowSimSelection => HasManySim && !SendOfficeReminder && AppConfig.IsSmsApp;

        private bool _canConfigureSMS;

        public bool CanConfigureSms
        {
            get => _canConfigureSMS;
            set
            {
                if (_canConfigureSMS == value) return;
                _canConfigureSMS = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The settings-backed properties from here on compare against the stored value, write and
        /// save it, then notify.
        /// </summary>
        public bool IsCustomSmsReminderText
        {
            get => _userSettings.IsCustomSmsReminderText;

            set
            {
                if (IsCustomSmsReminderText == value) return;
                _userSettings.IsCustomSmsReminderText = value;
                _userSettings.Save();
                RaisePropertyChanged();
            }
        }

        public string CustomSmsReminderText
        {
            get => _userSettings.CustomSmsReminderText;

            set
            {
                if (string.Equals(CustomSmsReminderText, value, StringComparison.Ordinal)) return;
                _userSettings.CustomSmsReminderText = value;
                _userSettings.Save();
                RaisePropertyChanged();
            }
        }

        public string CustomSmsBillReminderText
        {
            get => _userSettings.CustomSmsBillReminderText;

            set
            {
                if (string.Equals(CustomSmsBillReminderText, value, StringComparison.Ordinal)) return;
                _userSettings.CustomSmsBillReminderText = value;
                _userSettings.Save();
                RaisePropertyChanged();
            }
        }

        public bool IsCustomSmsProposalText
        {
            get => _userSettings.IsCustomSmsSuggestionText;

            set
            {
                if (IsCustomSmsProposalText == value) return;
                _userSettings.IsCustomSmsSuggestionText = value;
                _userSettings.Save();
                RaisePropertyChanged();
            }
        }

        public bool IsCustomSmsBillReminderProposalText
        {
            get => _userSettings.IsCustomSmsBillReminderProposalText;

            set
            {
                if (IsCustomSmsBillReminderProposalText == value) return;
                _userSettings.IsCustomSmsBillReminderProposalText = value;
                _userSettings.Save();
                RaisePropertyChanged();
            }
        }

        public string CustomSmsProposalText
        {
            get => _userSettings.CustomSmsSuggestionText;

            set
            {
                if (string.Equals(CustomSmsProposalText, value, StringComparison.Ordinal)) return;
                _userSettings.CustomSmsSuggestionText = value;
                _userSettings.Save();
                RaisePropertyChanged();
            }
        }

        public string DefaultSmsText
        {
            get => _userSettings.DefaultSmsText;

            set
            {
                if (string.Equals(DefaultSmsText, value, StringComparison.Ordinal)) return;
                _userSettings.DefaultSmsText = value;
                _userSettings.Save();
                RaisePropertyChanged();
            }
        }

        public List<PickerItem<MobileSmsTrigger>> Trigger { get; }
        private PickerItem<MobileSmsTrigger> _selectedTrigger;

        public PickerItem<MobileSmsTrigger> SelectedTrigger
        {
            get => _selectedTrigger;
            set
            {
                // A null selection is stored in the field but never written to the settings.
                if (Equals(SelectedTrigger, value)) return;
                _selectedTrigger = value;
                if (value != null && value.Key != _userSettings.MobileSmsTrigger)
                {
                    _userSettings.MobileSmsTrigger = value.Key;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Assigned only in the constructor, and null unless the device has more than one SIM.
        /// </summary>
        public IList<PickerItem<int>> SimList { get; }
        private PickerItem<int> _selectedSim;

        public PickerItem<int> SelectedSim
        {
            get => _selectedSim;
            set
            {
                if (Equals(SelectedSim, value)) return;
                _selectedSim = value;
                if (value != null && value.Key != _userSettings.SelectedSim)
                {
                    _userSettings.SelectedSim = value.Key;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        private bool _hasManySim;

        public bool HasManySim
        {
            get => _hasManySim;
            private set
            {
                if (_hasManySim == value) return;
                _hasManySim = value;
                // ShowSimSelection depends on this value, so it is notified as well.
                RaisePropertyChanged(nameof(ShowSimSelection));
                RaisePropertyChanged();
            }
        }

        private bool _isAutoSmsReminderActivated;

        public bool IsAutoSmsReminderActivated
        {
            get => _isAutoSmsReminderActivated;
            set
            {
                if (_isAutoSmsReminderActivated == value) return;
                _isAutoSmsReminderActivated = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the properties above, this group raises the notification even when the value is
        /// unchanged; only the save is conditional.
        /// </summary>
        public bool ShowSmsReminderNotification
        {
            get => _userSettings.ShowSmsReminderNotification;
            set
            {
                if (_userSettings.ShowSmsReminderNotification != value)
                {
                    _userSettings.ShowSmsReminderNotification = value;
                    _userSettings.Save();
                }
                RaisePropertyChanged();
            }
        }

        public bool SendSmsForNotConfirmed
        {
            get => _userSettings.SmsIncludeToBeConfirmed;
            set
            {
                if (_userSettings.SmsIncludeToBeConfirmed != value)
                {
                    _userSettings.SmsIncludeToBeConfirmed = value;
                    _userSettings.Save();
                }
                RaisePropertyChanged();
            }
        }

        public bool SplitSmsBulk
        {
            get => _userSettings.SplitSmsBulk;
            set
            {
                if (_userSettings.SplitSmsBulk != value)
                {
                    _userSettings.SplitSmsBulk = value;
                    _userSettings.Save();
                }
                RaisePropertyChanged();
            }
        }

        public int SmsBulkLength
        {
            get => _userSettings.SmsBulkLength;
            set
            {
                if (_userSettings.SmsBulkLength != value)
                {
                    // Clamped to at least 1, so 0 or -5 stores 1. The guard compares the raw
                    // value, so setting 0 when 1 is stored saves 1 again. The notification makes
                    // the view read back the clamped value.
                    _userSettings.SmsBulkLength = value > 1 ? value : 1;
                    _userSettings.Save();
                }
                RaisePropertyChanged();
            }
        }

        public bool SendOfficeReminder
        {
            get => _userSettings.SendOfficeReminder;
            set
            {
                if (_userSettings.SendOfficeReminder != value)
                {
                    _userSettings.SendOfficeReminder = value;
                    _userSettings.Save();
                }
                // ShowSimSelection depends on this value, so it is notified alongside it.
                RaisePropertyChanged(nameof(ShowSimSelection));
                RaisePropertyChanged();
            }
        }

        public bool ExcludeHome
        {
            get => _userSettings.SmsExcludeHome;
            set
            {
                if (_userSettings.SmsExcludeHome != value)
                {
                    _userSettings.SmsExcludeHome = value;
                    _userSettings.Save();
                }
                RaisePropertyChanged();
            }
        }

        public int DelayBetweenSms
        {
            get => _userSettings.DelayBetweenSms;
            set
            {
                if (_userSettings.DelayBetweenSms != value)
                {
                    _userSettings.DelayBetweenSms = value;
                    _userSettings.Save();
                }
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Methods

        public async Task ActivateAutomaticReminders(bool activate)
        {
            // The choice is saved before permissions are asked. Deactivating needs no further
            // step.
            _userSettings.IsAutoSmsReminderActivated = activate;
            _userSettings.Save();

            if (!activate) return;

            // If SMS permissions are refused, both the stored setting and the page property are
            // reset, so the switch turns back off.
            if (!await SmsService.AskPermissions())
            {
                _userSettings.IsAutoSmsReminderActivated = false;
                IsAutoSmsReminderActivated = false;
                _userSettings.Save();
            }
        }

        public async Task Send()
        {
            try
            {
                // IsBusy is cleared in finally even when sending the token throws. The exception
                // still propagates to the caller.
                IsBusy = true;

                await PushTokenService.SendPushToken();
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
