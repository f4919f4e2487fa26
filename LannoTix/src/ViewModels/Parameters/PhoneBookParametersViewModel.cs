/*
 * Lets the user choose how patient contacts are mirrored into the device phone book, and triggers
 * the matching add or delete. The constructor loads the saved mode and the include-without-phones
 * flag from UserSettings.Current. The property setters write changes back and save, and choosing
 * Manual shows the manual action buttons. AddAllContacts and DeleteAllContacts each check contact
 * permissions, skip when already busy, run the phone book work on a background task, show an error
 * message on failure, and log the exception after the busy flag is cleared.
 * SetPhoneBookSynchronization and ResetContacts route to those two according to the selected or
 * saved mode.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Models;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Mobile.Core.ViewModels;
using Xamarin.Essentials;

namespace LannoTix.ViewModels.Parameters
{
    public class PhoneBookParametersViewModel : PageViewModelBase
    {
        #region Properties

        private readonly UserSettings _userSettings;

        public PhoneBookParametersViewModel()
        {
            _userSettings = UserSettings.Current;

            PhoneBookPickerItems = new System.Collections.Generic.List<Mobile.Core.Models.PickerItem<PhoneBookSynchronization>>
            {
                new Mobile.Core.Models.PickerItem<PhoneBookSynchronization>(PhoneBookSynchronization.None, "Aucune"),
                new Mobile.Core.Models.PickerItem<PhoneBookSynchronization>(PhoneBookSynchronization.Manual, "Manuelle"),
                new Mobile.Core.Models.PickerItem<PhoneBookSynchronization>(PhoneBookSynchronization.Automatic, "Automatique"),
            };

            // Assigning through the property rather than the field runs its setter, so
            // ShowManualActions is set from the saved mode at construction. The save inside the
            // setter is skipped because the key already matches the stored mode.
            SelectedPhoneBookPicker = PhoneBookPickerItems.FirstOrDefault(x => x.Key == _userSettings.PhoneBookSynchronized);

            // The setter runs here too, but the stored flag already equals the value, so only the
            // notification fires and nothing is saved.
            PhoneBookIncludePatientsWithoutPhones = _userSettings.PhoneBookIncludePatientsWithoutPhones;
        }

        private bool _showManualActions;

        public bool ShowManualActions
        {
            get => _showManualActions;
            set
            {
                if (_showManualActions == value) return;
                _showManualActions = value;
                RaisePropertyChanged();
            }
        }

        public System.Collections.Generic.List<Mobile.Core.Models.PickerItem<PhoneBookSynchronization>> PhoneBookPickerItems { get; }

        private Mobile.Core.Models.PickerItem<PhoneBookSynchronization> _selectedPhoneBookPicker;

        public Mobile.Core.Models.PickerItem<PhoneBookSynchronization> SelectedPhoneBookPicker
        {
            get => _selectedPhoneBookPicker;
            set
            {
                // The comparison uses the picker item's Equals, so reselecting the current item
                // changes nothing.
                if (Equals(SelectedPhoneBookPicker, value)) return;
                _selectedPhoneBookPicker = value;

                // Only Manual shows the manual buttons. None and Automatic hide them.
                ShowManualActions = value.Key == PhoneBookSynchronization.Manual;

                // Only a real change of mode is saved. Changing the mode does not add or delete
                // contacts here; that is done by SetPhoneBookSynchronization.
                if (_userSettings.PhoneBookSynchronized != value.Key)
                {
                    _userSettings.PhoneBookSynchronized = value.Key;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        private bool _phoneBookIncludePatientsWithoutPhones;

        public bool PhoneBookIncludePatientsWithoutPhones
        {
            get => _phoneBookIncludePatientsWithoutPhones;
            set
            {
                if (_phoneBookIncludePatientsWithoutPhones == value) return;
                _phoneBookIncludePatientsWithoutPhones = value;
                RaisePropertyChanged();
                // The view is notified first. The settings are saved only when they differ, which
                // skips the save during construction.
                if (_userSettings.PhoneBookIncludePatientsWithoutPhones == value) return;
                _userSettings.PhoneBookIncludePatientsWithoutPhones = value;
                _userSettings.Save();
            }
        }

        #endregion

        #region Methods

        public async Task<bool> AddAllContacts()
        {
            // Permissions are checked before the busy guard, so a call made while busy can still
            // prompt the user. False means permission was refused or this is the SMS app. True is
            // returned in every other case, including when the call was skipped because of the
            // busy flag or when an error occurred.
            if (!await VerifyPermissions())
                return false;

            if (IsBusy) return true;

            Exception exception = null;
            try
            {
                IsBusy = true;

                // Task.Run moves the repository query and the contact writes off the calling
                // thread. Exceptions thrown inside surface at this await and land in the catch
                // below.
                await Task.Run(async () =>
                {
                    var contactManager = MobileUnity.Resolve<IPhoneBookApi>();

                    // When resolution yields null, the task ends without doing anything and the
                    // method still returns true.
                    if (contactManager is null) return;

                    var patients = await MobileUnity.Resolve<PatientRepository>().AllWithPhones();

                    // When patients without phones are excluded, only patients with at least one
                    // number are kept. The null-conditional check treats a null PhoneNumbers as
                    // having no numbers.
                    if (!_userSettings.PhoneBookIncludePatientsWithoutPhones)
                        patients = patients.Where(x => x.PhoneNumbers?.Any() == true);

                    contactManager.AddOrUpdateContacts(patients);
                });
            }
            catch (Exception exc)
            {
                exception = exc;
                MessageBox.SetMessage(MessageType.Error, "Erreur lors de la synchonisation.");
            }
            finally
            {
                IsBusy = false;
            }

            // Logging happens after the finally block, so IsBusy is already false while the error
            // is reported.
            if (exception != null)
                await LogHelper.ReportErrorOrSave(exception);
            
            return true;
        }

        public async Task<bool> DeleteAllContacts()
        {
            if (!await VerifyPermissions())
                return false;

            if (IsBusy) return true;

            Exception exception = null;
            try
            {
                IsBusy = true;

                // Deletion follows the same busy, catch and log pattern as AddAllContacts. A null
                // phone book API makes it a no-op.
                await Task.Run(() =>
                {
                    var contactManager = MobileUnity.Resolve<IPhoneBookApi>();

                    contactManager?.DeleteAllContacts();
                });
            }
            catch (Exception exc)
            {
                exception = exc;
                MessageBox.SetMessage(MessageType.Error, "Erreur lors de la synchonisation.");
            }
            finally
            {
                IsBusy = false;
            }

            if (exception != null)
                await LogHelper.ReportErrorOrSave(exception);

            return true;
        }

        public async Task<bool> ResetContacts()
        {
            // Only Automatic mode reloads: existing contacts are deleted and then re-added. The
            // delete result is ignored and the add result is returned. In the other modes nothing
            // is done and the method returns true.
            if (_userSettings.PhoneBookSynchronized == PhoneBookSynchronization.Automatic)
            {
                await DeleteAllContacts();
                return await AddAllContacts();
            }

            return true;
        }

        public async Task<bool> SetPhoneBookSynchronization()
        {
            // None removes all contacts and Automatic adds them all. Manual falls through to
            // return true and leaves the work to the manual actions.
            switch (_selectedPhoneBookPicker.Key)
            {
                case PhoneBookSynchronization.None:
                    return await DeleteAllContacts();

                case PhoneBookSynchronization.Automatic:
                    return await AddAllContacts();
            }

            return true;
        }

        /// <summary>
        /// The status is checked first, and the user is prompted only when the permission is not
        /// yet granted. A permission that is already granted therefore shows no dialog.
        /// </summary>
        private static async Task<bool> RequestPermission<T>() where T : Permissions.BasePermission, new()
        {
            var state = await Permissions.CheckStatusAsync<T>();
            if (state != PermissionStatus.Granted)
                state = await Permissions.RequestAsync<T>();
            return state == PermissionStatus.Granted;
        }

        private static async Task<bool> VerifyPermissions()
        {
            // The SMS app configuration never touches the phone book, so both contact methods
            // return false there without prompting. Write permission is requested before read, and
            // read is never asked for if write is refused.
            if (AppConfig.IsSmsApp)
                return false;
            if (!await RequestPermission<Permissions.ContactsWrite>())
                return false;
            if (!await RequestPermission<Permissions.ContactsRead>())
                return false;
            return true;
        }

        #endregion
    }
}
