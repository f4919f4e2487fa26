/*
 * Lists the notes for one patient or for the current user. Initialize sets the title, shows cached
 * local data first, then runs Refresh. Refresh pulls appointments and notes from the server on a
 * background thread and reloads from the cache when either pull succeeds. Patient mode merges that
 * patient's appointments that have a description with their notes, while user mode picks a
 * repository query from the current NoteFilter and adds patient names. Every reload goes through
 * SetNotes, which carries IsExpanded over by Id and IsAppointment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Models.Table;
using LannoTix.Repositories;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Notes
{
    public class NotesViewModel : PageViewModelBase
    {
        private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
        private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
        private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
        /// <summary>
        /// With a count of 1, only one refresh runs at a time; a second call waits and then runs in
        /// full after the first releases.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);
        
        private int _patientId;
        private IList<NoteItemViewModel> _notes;
        private string _title;
        /// <summary>
        /// Until FilterNotes is called, this holds the enum's default value.
        /// </summary>
        private NoteFilter _noteFilter;
        private bool _isMine;

        public IList<NoteItemViewModel> Notes
        {
            get => _notes;
            set
            {
                if (Equals(Notes, value))
                    return;
                _notes = value;
                RaisePropertyChanged(nameof(Notes));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Each read of this property creates a new Command, and every one of them runs Refresh.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => { await Refresh(); });

        public bool IsMine
        {
            get => _isMine;
            set
            {
                if (_isMine == value)
                    return;
                _isMine = value;
                RaisePropertyChanged(nameof(IsMine));
            }
        }

        /// <summary>
        /// Always reloads through the user query from the local cache, even on a page opened for a
        /// patient, and makes no server call.
        /// </summary>
        public async Task FilterNotes(NoteFilter filter)
        {
            _noteFilter = filter;
            await GetDataFromCacheForMe();
        }

        /// <summary>
        /// A positive patientId selects patient mode and titles the page with the patient's full
        /// name; any other value selects the user's own notes. The cache is read before Refresh so
        /// the list appears before any network work.
        /// </summary>
        public async Task Initialize(int patientId)
        {
            _patientId = patientId;
            if (patientId > 0)
            {
                PatientRepository patientRepository = MobileUnity.Resolve<PatientRepository>();
                Patient patient = await patientRepository.OnePatient(patientId);
                Title = "Notes avec " + patient.FullName;
            }
            else
            {
                IsMine = true;
                Title = "Mes notes";
            }

            await GetDataFromCache();
            await Refresh();
        }

        /// <summary>
        /// A success message is shown only when the service reports success. Refresh runs in either
        /// case, so the list reloads even after a failed delete.
        /// </summary>
        public async Task Delete(NoteItemViewModel note)
        {
            INoteWebService restService = MobileUnity.Resolve<INoteWebService>();
            await restService.Delete(note.Id, note.IsAppointment);
            if (restService.IsSuccess)
            {
                MessageBox.SetMessage(MessageType.Info, "La note a bien été supprimée");
            }
            await Refresh();
        }

        private async Task GetDataFromCache()
        {
            if (_patientId > 0)
            {
                await GetDataFromCacheForPatient();
            }
            else
            {
                await GetDataFromCacheForMe();
            }
        }
        
        private async Task GetDataFromCacheForMe()
        {
            IList<TableNote> notes;

            // Mine, and any value not listed, fall through to AllForMe.
            switch (_noteFilter)
            {
                case NoteFilter.Today:
                    notes = await _noteRepository.TodayOnHome();
                    break;
                case NoteFilter.Patients:
                    notes = await _noteRepository.AllForPatient();
                    break;
                case NoteFilter.Mine:
                default:
                    notes = await _noteRepository.AllForMe();
                    break;
            }
            
            // Rows are sorted newest first by Date.
            List<NoteItemViewModel> allNotes = notes.Select(x => new NoteItemViewModel(x))
                                                    .OrderByDescending(x => x.Date)
                                                    .ToList();

            // For the Today and Patients filters each row gets a patient name. ToDictionary needs
            // unique patient ids and throws when one repeats.
            if (_noteFilter != NoteFilter.Mine)
            {
                var patientsList = await _patientRepository.All();
                var patients = patientsList.ToDictionary(x => x.Id, x=> x);
                allNotes.ForEach(x =>
                {
                    // Notes without a patient keep no name.
                    if (x.PatientId == null || patients.TryGetValue(x.PatientId.Value, out var patient) == false)
                    {
                        return;
                    }

                    // The name is written last name first, so a patient with LastName "Martin" and
                    // FirstName "Paul" shows as "Martin Paul".
                    x.PatientName = $"{patient.LastName} {patient.FirstName}";
                });
            }

            SetNotes(allNotes);
        }

        private async Task GetDataFromCacheForPatient()
        {
            List<Appointment> appointmentList = await _appointmentRepository.AllNotesForPatient(_patientId);
            // Appointments whose description is null or empty are dropped, since they hold no note
            // text.
            IEnumerable<Appointment> appointments = appointmentList.Where(x => string.IsNullOrEmpty(x.Description) == false);
            IList<TableNote> notes = await _noteRepository.AllForPatient(_patientId);
            // Appointment rows are placed before note rows, then sorted by Date descending.
            // Because LINQ ordering is stable, an appointment comes before a note that has the
            // same date.
            List<NoteItemViewModel> allNotes = appointments.Select(x => new NoteItemViewModel(x))
                                                           .Concat(notes.Select(x => new NoteItemViewModel(x)))
                                                           .OrderByDescending(x => x.Date)
                                                           .ToList();
            SetNotes(allNotes);
        }

        private void SetNotes(List<NoteItemViewModel> noteItems)
        {
            // Both Id and IsAppointment must match, because an appointment and a note can share
            // the same numeric id.
            if (Notes?.Any() == true)
            {
                // Keep state of expanded
                foreach (NoteItemViewModel actualNote in Notes)
                {
                    NoteItemViewModel note = noteItems.FirstOrDefault(x => x.Id == actualNote.Id && x.IsAppointment == actualNote.IsAppointment);
                    if (note != null)
                    {
                        note.IsExpanded = actualNote.IsExpanded;
                    }
                }
            }
            
            Notes = noteItems;
        }

        /// <summary>
        /// Task.Run moves RefreshAsync to the thread pool, so the property changes it causes are
        /// raised off the calling thread.
        /// </summary>
        private async Task Refresh()
        {
            await Task.Run(RefreshAsync);
        }

        private async Task RefreshAsync()
        {
            await _refreshSemaphore.WaitAsync();
            try
            {
                var connectivity = MobileUnity.Resolve<IConnectivity>();
                // Returning here still runs the finally block, which hides the progress bar,
                // clears IsRefreshing and releases the semaphore.
                if (connectivity.IsConnected == false)
                {
                    return;
                }

                ShowProgressBar(true);
                IsRefreshing = true;

                // Both server refreshes start together. If either task faults, Task.WhenAll throws
                // and the cache is not reloaded; otherwise one success is enough to reload.
                var tasks = new[]
                {
                    _appointmentRepository.Refresh(),
                    _noteRepository.Refresh(),
                };

                await Task.WhenAll(tasks);
                if (tasks.Any(x => x.Result.IsSuccess))
                {
                    await GetDataFromCache();
                }

                await Task.Delay(100);
            }
            finally
            {
                ShowProgressBar(false);
                IsRefreshing = false;
                _refreshSemaphore.Release();
            }
        }
    }
}
