/*
 * Decides whether the screen has an office or physician QR code to show, judging only by the
 * office-physicians data in the current user settings. Initialize checks the settings first and
 * returns at once if either code is present. Otherwise it awaits one office refresh and checks the
 * settings again. VerifyCodes re-reads the settings on each call, so the second check sees
 * whatever they hold after the refresh.
 */
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using Mobile.Core.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.ViewModels
{
    public class QrCodeViewModel : PageViewModelBase
    {
        private bool _hasCodes;
        private bool _hasOfficeCode;
        private bool _hasPhysicianCode;
        private OfficePhysicians _office;

        public bool HasCodes
        {
            get => _hasCodes;
            set
            {
                if (_hasCodes == value)
                {
                    return;
                }

                _hasCodes = value;
                RaisePropertyChanged();
            }
        }

        public bool HasOfficeCode
        {
            get => _hasOfficeCode;
            set
            {
                if (_hasOfficeCode == value)
                {
                    return;
                }

                _hasOfficeCode = value;
                RaisePropertyChanged();
            }
        }

        public bool HasPhysicianCode
        {
            get => _hasPhysicianCode;
            set
            {
                if (_hasPhysicianCode == value)
                {
                    return;
                }

                _hasPhysicianCode = value;
                RaisePropertyChanged();
            }
        }

        public OfficePhysicians Office
        {
            get => _office;
            set
            {
                if (Equals(_office, value))
                {
                    return;
                }

                _office = value;
                RaisePropertyChanged();
            }
        }

        public async Task Initialize()
        {
            // If this first check finds a code, no network call is made.
            VerifyCodes();

            if (HasCodes)
            {
                return;
            }

            await RefreshOffice();
            // Runs even when RefreshOffice returned early because the device was offline or busy,
            // so the flags then just repeat the first result.
            VerifyCodes();
        }

        private void VerifyCodes()
        {
            Office = UserSettings.Current?.OfficePhysicians;
            // The comparison with true turns a null result into false, which covers missing
            // settings, a null Office and a null AllOffices.
            HasOfficeCode = Office?.AllOffices?.Any() == true;
            // When Office is null the whole chain yields null, IsNullOrEmpty is true, and the flag
            // becomes false.
            HasPhysicianCode = !string.IsNullOrEmpty(Office?.GetCurrent().SeoName);
            HasCodes = HasOfficeCode || HasPhysicianCode;
        }

        public async Task RefreshOffice()
        {
            // Skips the call when offline, or when a refresh from this view model is still
            // running, so calls never overlap.
            if (!IsConnected || IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                await MobileUnity.Resolve<OfficeRepository>().Refresh(true);
            }
            finally
            {
                // In finally so IsBusy is cleared even if the repository refresh throws.
                IsBusy = false;
            }
        }
    }
}
