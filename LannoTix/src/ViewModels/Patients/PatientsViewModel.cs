/*
 * View model for a patient list page. Initialize first loads stored patients and the queue list
 * from PatientRepository, then refreshes patients and parameters from the network when connected.
 * Both steps replace _allPatients, which is the source for Filter, the visible Patients and the
 * last-name groups bound by the view. Phone numbers are filled into _allPatients lazily, only when
 * a phone search is made, and each reload clears that fill flag. Two semaphores serialize
 * refreshes and phone filling.
 */
using LannoTix.Interfaces.Views;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Repositories;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Patients
{
    public class PatientsViewModel : PageViewModelBase, IHaveRefreshCommand
    {
        /// <summary>
        /// Lets only one refresh run at a time; it is released in RefreshAsync's finally block.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);
        private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
        private readonly ParametersRepository _parametersRepository = MobileUnity.Resolve<ParametersRepository>();

        private IEnumerable<Patient> _patients;
        private IEnumerable<Patient> _allPatients;
        private string _textFilter;
        private List<PatientQueueModel> _queueList;

        /// <summary>
        /// True once the phones of the current _allPatients have been filled. Every reload resets
        /// it, so the next phone search fills the new list.
        /// </summary>
        private bool _isPhoneNumbersFilled;
        private readonly SemaphoreSlim _phoneFillingLock = new SemaphoreSlim(1);

        public PatientsViewModel() : base()
        {
            Patients = new List<Patient>();
        }

        public async Task Initialize()
        {
            // Runs on a pool thread. Stored data is loaded first so the list shows before the
            // network refresh finishes.
            await Task.Run(async () =>
            {
                await GetCachedData();

                await RefreshAsync();
            });
        }

        private async Task GetCachedData()
        {
            _allPatients = await _patientRepository.All();
            _isPhoneNumbersFilled = false;
            var queues = await _patientRepository.GetQueueList();

            // Setting these properties raises change notifications for bound views, so it is
            // marshalled to the main thread.
            App.InvokeOnMainThread(() =>
            {
                Patients = _allPatients;
                QueueList = queues;
            });
        }

        public async Task Refresh()
        {
            await Task.Run(RefreshAsync);
        }

        public string TextFilter
        {
            get => _textFilter;
            set
            {
                // An ordinal match makes no notification. Setting the text does not filter;
                // callers must call Filter.
                if (string.Equals(_textFilter, value, StringComparison.Ordinal))
                    return;

                _textFilter = value;
                RaisePropertyChanged();
            }
        }

        public async Task Filter()
        {
            if (string.IsNullOrEmpty(TextFilter))
            {
                Patients = _allPatients ?? new List<Patient>();
                return;
            }

            // Spaces are removed and the text is uppercased, so "Smith j" becomes "SMITHJ" before
            // the substring match.
            var textFilter = TextFilter.Replace(" ", "").ToUpper();

            if (textFilter.IsPhoneNumber())
            {
                // Phone numbers are loaded only when the query looks like a phone number.
                await FillPhoneNumbers();
                textFilter = textFilter.ToPhone();
                Patients = _allPatients?.Where(x => x.PhoneNumbers?.Any(y => y.Phone.Contains(textFilter)) ?? false) ?? new List<Patient>();
            }
            else
                Patients = _allPatients?.Where(x => x.FullNameSearch?.Contains(textFilter) ?? false) ?? new List<Patient>();
        }

        private async Task RefreshAsync()
        {
            // A call made while a refresh runs returns at once. Callers that pass this check
            // before the flag is set wait on the semaphore instead.
            if (IsRefreshing) return;

            await _refreshSemaphore.WaitAsync();

            try
            {
                var connectivity = MobileUnity.Resolve<IConnectivity>();
                // When offline, the data shown is kept. The finally block still hides the progress
                // bar and releases the semaphore.
                if (!connectivity.IsConnected)
                    return;
                IsRefreshing = true;
                ShowProgressBar(true);

                // Patients and parameters are refreshed at the same time.
                await Task.WhenAll(
                    RefreshAllPatients(),
                    _parametersRepository.Refresh());
            }
            finally
            {
                ShowProgressBar(false);
                IsRefreshing = false;
                _refreshSemaphore.Release();
            }
        }

        private async Task RefreshAllPatients()
        {
            // If the refresh fails, the current lists stay unchanged.
            if (!(await _patientRepository.Refresh()).IsSuccess)
                return;

            var queues = await _patientRepository.GetQueueList();

            _allPatients = await _patientRepository.All();
            _isPhoneNumbersFilled = false;

            App.InvokeOnMainThread(() =>
            {
                Patients = _allPatients;
                QueueList = queues;
            });
        }

        public IEnumerable<Patient> Patients
        {
            get => _patients;
            set
            {
                // Passing the same collection instance again raises no notifications.
                if (Equals(Patients, value))
                    return;

                _patients = value;
                RaisePropertyChanged(() => GroupedPatientsForIosAndroid);
                RaisePropertyChanged(nameof(GroupedPatientsForIosAndroid));
                RaisePropertyChanged(nameof(Patients));
            }
        }

        public List<Grouping<string, Patient>> GroupedPatientsForIosAndroid
        {
            get
            {
                // Patients are sorted by last name, then first name, then NameSort, and grouped by
                // LastName. The groups keep that sorted order.
                var result = (from x in Patients.OrderBy(x => x.LastName).ThenBy(x => x.FirstName).ThenBy(x => x.NameSort)
                              group x by x.LastName into g
                              select new Grouping<string, Patient>(g.Key, g)).ToList();

                // A group whose last name is empty or starts with a non-letter, such as "" or
                // "9X", gets the key " ". Several such groups can share that key, since they are
                // not merged.
                result.Where(x => string.IsNullOrEmpty(x.Key) || !char.IsLetter(x.Key[0])).ToList().ForEach((x) =>
                  {
                      x.Key = " ";
                  });

                return new List<Grouping<string, Patient>>(result);
            }
        }

        public List<PatientQueueModel> QueueList
        {
            get => _queueList;
            set
            {
                if (Equals(QueueList, value))
                    return;

                _queueList = value;
                RaisePropertyChanged();
            }
        }

        private async Task FillPhoneNumbers()
        {
            await _phoneFillingLock.WaitAsync();

            try
            {
                // The check is done inside the lock, so concurrent phone searches fill the list
                // only once.
                if (_isPhoneNumbersFilled || _allPatients == null) return;
                await MobileUnity.Resolve<PatientRepository>().FillPhonesForSearch(_allPatients);

                _isPhoneNumbersFilled = true;
            }
            finally
            {
                _phoneFillingLock.Release();
            }
        }

        public ICommand RefreshCommand => new Command(async () => await RefreshAsync());
    }
}
