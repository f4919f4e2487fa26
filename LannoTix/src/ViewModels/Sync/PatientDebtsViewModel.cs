/*
 * Loads the list of patient debts from the bridge engine service, sorts it by the order the user
 * picked, and exposes the sorted list for binding. The constructor restores the saved sort order
 * and wires up the shared error and sync-verification view models. Initialize runs the sync
 * verification first and loads data only if it succeeds. Refresh then fetches the raw list on a
 * background thread and caches it. FilterPatientDebts rebuilds the visible list from that cache,
 * so changing the order needs no new fetch. Failures are shown through Error and logged, and
 * IsRefreshing is cleared in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LannoTix.Interfaces;
using Mobile.Core.Messages;
using Mobile.Core.Models;
using Mobile.Core.ViewModels;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Bridge;
using LannoTix.Interfaces.Sync;
using LannoTix.Models.Local;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Sync
{
    public class PatientDebtsViewModel : PageViewModelBase
    {
        public PatientDebtsViewModel()
        {
            {
                // The Order list is filled by its property initializer, which runs before this
                // constructor body, so it can be searched here.
                var user = UserSettings.Current;
                var filter = user.PatientDebtsFilter;
                // On first use a default filter is created and saved at once, so later reads of
                // the settings never see null.
                if (filter == null)
                {
                    filter = new PatientDebtsFilter();
                    user.PatientDebtsFilter = filter;
                    user.Save();
                }

                // If the saved key matches no item, SelectedOrder stays null and sorting falls
                // back to Date.
                SelectedOrder = Order.FirstOrDefault(x => x.Key == filter.Order);
            }

            UploadViewModel = Mobile.Core.Helpers.MobileUnity.Resolve<UploadDataFilesViewModel>();
            // The same upload view model instance is shared with the error view model rather than
            // resolved a second time.
            Error = new ErrorViewModel(UploadViewModel);
            // Initialize is handed over as a delegate, so the verification view model can start
            // the load again itself.
            SyncVerificationViewModel = new SyncVerificationViewModel(Initialize);
        }

        public async Task Initialize()
        {
            await SyncVerificationViewModel.Initialize();

            if (!SyncVerificationViewModel.IsSuccess)
            {
                return;
            }

            await Refresh();
        }

        /// <summary>
        /// Raw, unsorted result of the last successful fetch; PatientDebts holds only the ordered
        /// copy built from it.
        /// </summary>
        private List<PatientDebts> _patientDebts;

        public SyncVerificationViewModel SyncVerificationViewModel { get; }

        private PatientDebtsFilter _filter;

        public PatientDebtsFilter Filter
        {
            get => _filter;
            set
            {
                if (Equals(_filter, value)) return;
                _filter = value;
                RaisePropertyChanged(nameof(Filter));
            }
        }

        private List<PatientDebts> _patientDebtsFiltered;

        public List<PatientDebts> PatientDebts
        {
            get => _patientDebtsFiltered;
            set
            {
                if (Equals(PatientDebts, value)) return;
                _patientDebtsFiltered = value;
                RaisePropertyChanged(nameof(PatientDebts));
            }
        }

        public async Task Refresh()
        {
            try
            {
                IsRefreshing = true;
                Error.Reset();

                var bridgeService = Mobile.Core.Helpers.MobileUnity.Resolve<IBridgeService>().GetEngineService();
                // The engine call runs off the calling thread; only the cached field is written
                // inside the task.
                await Task.Run(() =>
                {
                    _patientDebts = bridgeService.GetPatientDebts();
                });

                // A reported error does not stop the update: the partial data is still sorted and
                // shown, under an "incomplete" title.
                if (bridgeService.HasErrors)
                {
                    Error.SetErrors("Terminé mais incomplet", bridgeService.Errors);
                    await Helpers.LogHelper.ReportErrorOrSave("Data reading error", bridgeService.Errors, true);
                }

                FilterPatientDebts();
            }
            catch (Exception ex)
            {
                Error.SetErrors("Le processus a été interrompu", $"{ex.GetType()} : {ex.Message}");
                await Helpers.LogHelper.ReportErrorOrSave(ex);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Needs a prior load into the cache. Each call builds a new List, which never equals the
        /// old one by reference, so the view is always notified.
        /// </summary>
        public void FilterPatientDebts()
        {
            IEnumerable<PatientDebts> patientDebts = _patientDebts;

            patientDebts = OrderPatientList(patientDebts);

            PatientDebts = patientDebts.ToList();
        }

        private IEnumerable<PatientDebts> OrderPatientList(IEnumerable<PatientDebts> patientDebts)
        {
            // Example: totals 30, 10 and 20 under Amount come out as 10, 20, 30. LINQ ordering is
            // stable, so equal keys keep the engine's order, and a key that no case handles leaves
            // the list unsorted.
            var order = SelectedOrder?.Key ?? PatientDebtsOrder.Date;
            switch (order)
            {
                case PatientDebtsOrder.Date:
                    patientDebts = patientDebts.OrderBy(x => x.NextOrLastAppointmentDate);
                    break;
                case PatientDebtsOrder.DateDesc:
                    patientDebts = patientDebts.OrderByDescending(x => x.NextOrLastAppointmentDate);
                    break;
                case PatientDebtsOrder.Amount:
                    patientDebts = patientDebts.OrderBy(x => x.TotalSessions.Total);
                    break;
                case PatientDebtsOrder.AmountDesc:
                    patientDebts = patientDebts.OrderByDescending(x => x.TotalSessions.Total);
                    break;
                case PatientDebtsOrder.Session:
                    patientDebts = patientDebts.OrderBy(x => x.AppointmentsToBillCount);
                    break;
                case PatientDebtsOrder.SessionDesc:
                    patientDebts = patientDebts.OrderByDescending(x => x.AppointmentsToBillCount);
                    break;
            }

            return patientDebts;
        }

        #region Order

        public List<PickerItem<PatientDebtsOrder>> Order { get; } = new List<PickerItem<PatientDebtsOrder>>
        {
            { new PickerItem<PatientDebtsOrder>(PatientDebtsOrder.Date, "Date") },
            { new PickerItem<PatientDebtsOrder>(PatientDebtsOrder.DateDesc, "Date decroissante") },
            { new PickerItem<PatientDebtsOrder>(PatientDebtsOrder.Amount, "Montant") },
            { new PickerItem<PatientDebtsOrder>(PatientDebtsOrder.AmountDesc, "Montant décroissant") },
            { new PickerItem<PatientDebtsOrder>(PatientDebtsOrder.Session, "Nombre de séances")},
            { new PickerItem<PatientDebtsOrder>(PatientDebtsOrder.SessionDesc, "Nombre de séances décroissant")}
        };

        private PickerItem<PatientDebtsOrder> _selectedOrder;

        public PickerItem<PatientDebtsOrder> SelectedOrder
        {
            get => _selectedOrder;
            set
            {
                if (Equals(SelectedOrder, value)) return;
                _selectedOrder = value;
                RaisePropertyChanged(nameof(SelectedOrder));
            }
        }

        public ErrorViewModel Error { get; }

        public UploadDataFilesViewModel UploadViewModel { get; }

        #endregion
    }

}
