/*
 * Edits synchronization settings that are kept in UserSettings. Each setting property saves as
 * soon as its value changes. Initialize runs the sync verification view model and, only if that
 * succeeds, matches the office's physicians against the physicians returned by the engine service.
 * It then stores the updated mapping list in the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using LannoTix.Interfaces.Sync;
using LannoTix.Models.Local;
using LannoTix.Models.Sync;
using LannoTix.Repositories;

namespace LannoTix.ViewModels.Sync
{
    public class SyncParametersViewModel : PageViewModelBase
    {
        private readonly UserSettings _userSettings;
        /// <summary>
        /// Created with Initialize as its argument, so it can start this view model's load.
        /// </summary>
        public SyncVerificationViewModel SyncVerificationViewModel { get; }

        private List<PhysicianMapping> _permanentPhysicians;

        public List<PhysicianMapping> PermanentPhysicians
        {
            get => _permanentPhysicians;
            set
            {
                if (Equals(PermanentPhysicians, value))
                    return;
                _permanentPhysicians = value;
                RaisePropertyChanged(nameof(PermanentPhysicians));
            }
        }

        private List<PhysicianMapping> _substitutePhysicians;

        public List<PhysicianMapping> SubstitutePhysicians
        {
            get => _substitutePhysicians;
            set
            {
                if (Equals(SubstitutePhysicians, value))
                    return;
                _substitutePhysicians = value;
                RaisePropertyChanged(nameof(SubstitutePhysicians));
            }
        }

        /// <summary>
        /// Reads and writes UserSettings directly; the setter saves the settings file on each real
        /// change, and setting the same value changes nothing.
        /// </summary>
        public bool VegaAutoSync
        {
            get => _userSettings.VegaAutoSync;
            set
            {
                if (VegaAutoSync == value)
                    return;
                _userSettings.VegaAutoSync = value;
                _userSettings.Save();
                RaisePropertyChanged(nameof(VegaAutoSync));
            }
        }


        /// <summary>
        /// Same pattern as VegaAutoSync. A nullable comparison means null to null is not a change.
        /// </summary>
        public DateTime? PatientSyncStartDate
        {
            get => _userSettings.PatientSyncStartDate;
            set
            {
                if (PatientSyncStartDate == value)
                    return;

                _userSettings.PatientSyncStartDate = value;
                _userSettings.Save();
                RaisePropertyChanged(nameof(PatientSyncStartDate));
            }
        }


        public DateTime? AppointmentsSyncStartDate
        {
            get => _userSettings.AppointmentsSyncStartDate;
            set
            {
                if (AppointmentsSyncStartDate == value)
                    return;

                _userSettings.AppointmentsSyncStartDate = value;
                _userSettings.Save();
                RaisePropertyChanged(nameof(AppointmentsSyncStartDate));
            }
        }


        public DateTime? PaymentsSyncStartDate
        {
            get => _userSettings.PaymentsSyncStartDate;
            set
            {
                if (PaymentsSyncStartDate == value)
                    return;

                _userSettings.PaymentsSyncStartDate = value;
                _userSettings.Save();
                RaisePropertyChanged(nameof(PaymentsSyncStartDate));
            }
        }

        public SyncParametersViewModel()
        {
            _userSettings = UserSettings.Current;
            SyncVerificationViewModel = new SyncVerificationViewModel(Initialize);
        }

        /// <summary>
        /// The mapping runs only after a successful verification; on failure the stored mapping
        /// stays as it was.
        /// </summary>
        public async Task Initialize()
        {
            await SyncVerificationViewModel.Initialize();
            if (SyncVerificationViewModel.IsSuccess)
            {
                await MapToLocal();
            }
        }

        /// <summary>
        /// Loads the office physicians and the engine's local physicians, updates the stored
        /// mapping list in place, then saves it back to the settings.
        /// </summary>
        private static async Task MapToLocal()
        {
            var office = await MobileUnity.Resolve<OfficeRepository>().Get(false);
            var localMapping = UserSettings.Current.VegaPhysicianMapping ?? new List<PhysicianMapping>();
            var localPhysicians = MobileUnity.Resolve<IBridgeService>().GetEngineService().GetPhysicians();
            FillPermanentPhysicians(office, localMapping, localPhysicians);
            UserSettings.Current.VegaPhysicianMapping = localMapping;
            UserSettings.Current.Save();
        }

        private static void FillPermanentPhysicians(Models.Api.OfficePhysicians office, List<PhysicianMapping> localMapping, List<LocalPhysician> localPhysicians)
        {
            // Replacing physicians are dropped, so only the others can be matched or offered as
            // choices.
            localPhysicians = localPhysicians.Where(x => !x.IsReplacing).ToList();
            foreach (var physician in office.Physicians)
            {
                // Only mappings that are not marked IsReplacing are looked up, so replacing
                // entries are never changed here.
                var physicianMapping = localMapping.FirstOrDefault(x => x.OfficePhysician.Id == physician.Id && !x.IsReplacing);
                if (physicianMapping?.LocalPhysician != null)
                {
                    // Rebinds the mapping to the current engine entry with the same RefPS; it
                    // becomes null if that RefPS is no longer in the list.
                    physicianMapping.LocalPhysician = localPhysicians.FirstOrDefault(x => x.RefPS == physicianMapping.LocalPhysician.RefPS); //update values
                }
                else
                {
                    // Adds a mapping when none exists. An existing entry without a local
                    // physician is reused and matched again.
                    var isNewMapping = physicianMapping == null;
                    physicianMapping = physicianMapping ?? new PhysicianMapping() { OfficePhysician = physician };
                    // Names are compared in upper case with hyphens replaced by spaces:
                    // "Anne-Marie" becomes "ANNE MARIE", so a local first name "ANNE MARIE"
                    // matches.
                    var upperLastName = physician.LastName.ToUpper().Replace('-', ' ');
                    var upperFirstName = physician.FirstName.ToUpper().Replace('-', ' ');
                    // Takes the first local physician whose names contain both office names, so a
                    // local last name with an extra part still matches. If nothing matches,
                    // LocalPhysician stays null and is tried again on the next run.
                    physicianMapping.LocalPhysician = localPhysicians.FirstOrDefault(x => x.LastName.ToUpper().Contains(upperLastName) && x.FirstName.ToUpper().Contains(upperFirstName));
                    if (isNewMapping)
                        localMapping.Add(physicianMapping);
                }
                // Each mapping gets the filtered local list as its choices, whether or not a match
                // was found.
                physicianMapping.LocalPhysicians = localPhysicians;
            }
        }
    }
}
