/*
 * Collects the device state needed before sending SMS into bindable flags: the phone-state, SMS
 * and ignore-battery-optimization permissions, whether battery optimization is on, and whether a
 * battery settings page exists. VerifyPermission fills every flag on each call by asking the
 * device SMS service, the cross-platform permissions plugin and the device API. Each setter raises
 * a change notification only when the flag actually flips, so calling VerifyPermission again
 * causes no extra view updates. The flags are only read here; nothing in this class requests a
 * permission.
 */
using LannoTix.Interfaces;
using Mobile.Core.ViewModels;
using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using LannoTix.Models.Local;
using Plugin.Permissions.Abstractions;

namespace LannoTix.ViewModels.Sync
{
    public class SmsPermissionCheckViewModel : ViewModelBase
    {
        private bool _hasReadPhoneStatePermission;

        public bool HasReadPhoneStatePermission
        {
            get => _hasReadPhoneStatePermission;
            set
            {
                if (_hasReadPhoneStatePermission == value) return;
                _hasReadPhoneStatePermission = value;
                RaisePropertyChanged(nameof(HasReadPhoneStatePermission));
            }
        }

        private bool _hasSmsPermission;

        public bool HasSmsPermission
        {
            get => _hasSmsPermission;
            set
            {
                if (_hasSmsPermission == value) return;
                _hasSmsPermission = value;
                RaisePropertyChanged(nameof(HasSmsPermission));
            }
        }

        private bool _hasIgnoreBatteryBatteryOptimization;

        public bool HasIgnoreBatteryBatteryOptimization
        {
            get => _hasIgnoreBatteryBatteryOptimization;
            set
            {
                if (_hasIgnoreBatteryBatteryOptimization == value) return;
                _hasIgnoreBatteryBatteryOptimization = value;
                RaisePropertyChanged(nameof(HasIgnoreBatteryBatteryOptimization));
            }
        }

        private bool _isBatteryOptimized;

        public bool IsBatteryOptimized
        {
            get => _isBatteryOptimized;
            set
            {
                if (_isBatteryOptimized == value) return;
                _isBatteryOptimized = value;
                RaisePropertyChanged(nameof(IsBatteryOptimized));
            }
        }

        private bool _hasBatteryParameters;

        public bool HasBatteryParameters
        {
            get => _hasBatteryParameters;
            set
            {
                if (_hasBatteryParameters == value) return;
                _hasBatteryParameters = value;
                RaisePropertyChanged(nameof(HasBatteryParameters));
            }
        }

        /// <summary>
        /// Check if the permission are set
        /// </summary>
        public async Task VerifyPermission()
        {
            var deviceSmsService = Mobile.Core.Helpers.MobileUnity.Resolve<LannoTix.Interfaces.IDeviceSmsService>();
            HasReadPhoneStatePermission = deviceSmsService.HasReadPhoneStatePermission();
            HasIgnoreBatteryBatteryOptimization = deviceSmsService.HasRequestIgnoreBatteryOptimizations();

            // This only reads the current status and shows no prompt to the user.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<SmsPermission>();
            // Only Granted counts as true, so every other status, such as a denied or unknown one,
            // shows as missing.
            HasSmsPermission = status == PermissionStatus.Granted;

            // The battery flags come from a different service than the SMS flags, resolved from
            // the same container.
            var deviceApi = Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>();
            IsBatteryOptimized = deviceApi.IsBatteryOptimized();
            HasBatteryParameters = deviceApi.HasBatteryPage();
        }
    }
}
