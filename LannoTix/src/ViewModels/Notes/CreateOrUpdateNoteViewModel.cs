/*
 * Drives a page that creates a note or edits an existing note or appointment note, then sends the
 * result to the note web service. A caller first runs Initialize for a new note with an optional
 * patient, or InitializeNote to load an existing record from the local repositories. Both fill the
 * bindable properties and hand any patient to the embedded SelectPatient view model. Send builds a
 * NoteApi from those properties through GetNote and calls Update in edition mode or Create
 * otherwise. _id, IsEdition and IsAppointment, fixed during initialization, decide which server
 * record Send and Delete address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using LannoTix.Helpers;
using LannoTix.Interfaces.Views;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Models.Table;
using LannoTix.Repositories;
using LannoTix.ViewModels.Patients;

namespace LannoTix.ViewModels.Notes
{
    public class CreateOrUpdateNoteViewModel : PageViewModelBase, ICanSelectPatient
    {
        /// <summary>
        /// Both repositories are resolved when the view model is built and are read only by
        /// InitializeNote, which takes the local copy of the record being edited.
        /// </summary>
        private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
        private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();

        /// <summary>
        /// Id of the note or appointment being edited; it stays 0 for a new note, and GetNote sends
        /// it as NoteApi.Id in both modes.
        /// </summary>
        private int _id;
        private int _patientId;
        private DateTime _date;
        private string _noteTitle;
        private string _message;
        private bool _isAppointment;
        private bool _canSelectPatient;
        private bool _displayPatient;
        private bool _isEdition;
        private string _title;
        private bool _showInHome;
        private bool _showInAgenda;
        private PickerItem<SlotColor?> _selectedColor;
        private List<PickerItem<SlotColor?>> _colors;
        private int[] _icons;
        private string _physicianId;


        public SelectPatientViewModel SelectPatient { get; } = new SelectPatientViewModel();

        /// <summary>
        /// Date starts at today's date with no time part. The color list gets a null-keyed "Aucune"
        /// entry at index 0 ahead of the named colors, so the picker offers no color as its first
        /// choice.
        /// </summary>
        public CreateOrUpdateNoteViewModel()
        {
            Date = MobileUnity.Resolve<IDateTimeService>().NowUnspecified.Date;
            var colors = Dictionaries.SlotColorNames.Select(x => new PickerItem<SlotColor?>(x.Key, x.Value))
                                    .ToList();
            colors.Insert(0, new PickerItem<SlotColor?>(null, "Aucune"));
            Colors = colors;
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                // Each setter returns early when the value is unchanged, so PropertyChanged is
                // raised only on a real change.
                if (DateTime.Equals(_date, value))
                    return;
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }

        public string NoteTitle
        {
            get => _noteTitle;
            set
            {
                if (string.Equals(_noteTitle, value, StringComparison.Ordinal))
                    return;
                _noteTitle = value;
                RaisePropertyChanged(nameof(NoteTitle));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                    return;
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public bool IsAppointment
        {
            get => _isAppointment;
            set
            {
                if (_isAppointment == value)
                    return;
                _isAppointment = value;
                RaisePropertyChanged(nameof(IsAppointment));
            }
        }

        public bool CanSelectPatient
        {
            get => _canSelectPatient;
            set
            {
                if (_canSelectPatient == value)
                    return;
                _canSelectPatient = value;
                RaisePropertyChanged(nameof(CanSelectPatient));
            }
        }

        public bool DisplayPatient
        {
            get => _displayPatient;
            set
            {
                if (_displayPatient == value)
                    return;
                _displayPatient = value;
                RaisePropertyChanged(nameof(DisplayPatient));
            }
        }

        public bool IsEdition
        {
            get => _isEdition;
            set
            {
                if (_isEdition == value)
                    return;
                _isEdition = value;
                RaisePropertyChanged(nameof(IsEdition));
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

        public bool ShowInHome
        {
            get => _showInHome;
            set
            {
                if (_showInHome == value)
                    return;
                _showInHome = value;
                RaisePropertyChanged(nameof(ShowInHome));
            }
        }

        public bool ShowInAgenda
        {
            get => _showInAgenda;
            set
            {
                if (_showInAgenda == value)
                    return;
                _showInAgenda = value;
                RaisePropertyChanged(nameof(ShowInAgenda));
            }
        }

        public PickerItem<SlotColor?> SelectedColor
        {
            get => _selectedColor;
            set
            {
                if (Equals(SelectedColor, value))
                    return;
                _selectedColor = value;
                RaisePropertyChanged(nameof(SelectedColor));
            }
        }

        public List<PickerItem<SlotColor?>> Colors
        {
            get => _colors;
            set
            {
                // List<T> does not override Equals, so this is a reference check: a new list with
                // the same items still raises the event.
                if (Equals(Colors, value))
                    return;
                _colors = value;
                RaisePropertyChanged(nameof(Colors));
            }
        }

        public int[] Icons
        {
            get => _icons;
            set
            {
                // Arrays compare by reference here, so assigning a fresh array with equal contents
                // still raises the event.
                if (Equals(Icons, value))
                    return;
                _icons = value;
                RaisePropertyChanged(nameof(Icons));
            }
        }

        public string PhysicianId
        {
            get => _physicianId;
            set
            {
                if (string.Equals(_physicianId, value, StringComparison.Ordinal))
                    return;
                _physicianId = value;
                RaisePropertyChanged(nameof(PhysicianId));
            }
        }

        /// <summary>
        /// New-note mode, with the patient left selectable. A date that is already set is kept, and
        /// today's date is filled in only when Date holds the DateTime default. A patientId of 0 or
        /// less leaves no patient selected, because SetPatient ignores it.
        /// </summary>
        public async Task Initialize(int patientId)
        {
            _patientId = patientId;
            Title = "Nouvelle note";
            CanSelectPatient = true;
            if (Date == default)
            {
                Date = MobileUnity.Resolve<IDateTimeService>().NowUnspecified.Date;
            }
            await SetPatient(patientId);
        }

        /// <summary>
        /// Edition mode for an existing record, with the patient fixed. The isAppointment flag
        /// picks the repository to read from and is kept for Send and Delete. The flags are set
        /// before loading, so they stay set even if the note lookup returns nothing.
        /// </summary>
        public async Task InitializeNote(int noteId, bool isAppointment)
        {
            _id = noteId;
            CanSelectPatient = false;
            IsEdition = true;
            IsAppointment = isAppointment;

            if (isAppointment)
            {
                Appointment appointment = await _appointmentRepository.One(noteId);
                // The appointment's full start date and time becomes the note date. NoteTitle, the
                // visibility flags, the color and the icons are left untouched for appointments.
                Date = appointment.StartDateTime;
                Message = appointment.Description;
                Title = "Note de rendez-vous";                
                int? appPatientId = appointment.PatientId;
                await SetPatient(appPatientId ?? 0);
                DisplayPatient = true;
            }
            else
            {
                TableNote note = await _noteRepository.One(noteId);
                // When no local note is found, the method stops and leaves the note fields at
                // their current values.
                if (note == null)
                {
                    return;
                }

                NoteTitle = note.Title;
                Message = note.Message;
                Date = note.Date;
                Title = "Modifier la note";
                ShowInHome = note.IsVisibleInHome;
                ShowInAgenda = note.IsVisibleInAgenda;
                // The stored color is matched against the picker entries by key, and the result is
                // null when Colors is null or nothing matches.
                SelectedColor = Colors?.FirstOrDefault(x => x.Key == note.Color);
                // The stored integer form of the icons becomes the array form, which Send later
                // passes back in both EditNoteApi and NoteApi.
                Icons = IconsHelper.IntToIconArray(note.Icons);
                int? tableNotePatientId = note.PatientId;
                // A null patient id becomes 0, which SetPatient treats as no patient.
                await SetPatient(tableNotePatientId ?? 0);
                int? notePatientId = note.PatientId;
                int i = 0;
                // The patient is shown only for a positive id. For example, a null id gives 0 > 0,
                // which is false, so the patient is hidden.
                DisplayPatient = notePatientId.GetValueOrDefault() > i;
            }
        }

        /// <summary>
        /// Returns true only when the web call reports success. When offline it shows a warning and
        /// returns false without calling the service. After a failure it shows the service's own
        /// message through MessageBox.SetMessage(restService).
        /// </summary>
        public async Task<bool> Send()
        {
            if (IsConnected == false)
            {
                MessageBox.SetMessage(MessageType.Warning, "Connectez vous à internet");
                return false;
            }

            INoteWebService restService = MobileUnity.Resolve<INoteWebService>();
            NoteApi note = GetNote();

            if (IsEdition)
            {
                // Updates carry IsAppointment so the server can tell an appointment note from a
                // plain note with the same id.
                EditNoteApi editNoteApi = new EditNoteApi {Note = note, IsAppointment = IsAppointment, Icons = Icons};
                await restService.Update(editNoteApi);
            }
            else
            {
                // For a new note, the physician id is attached and the second Create argument is
                // true only when PhysicianId is non-empty and the user's SyncOffice setting is on.
                // Otherwise the note is created with no physician and false.
                bool canSendNoteToOffice = false;
                if (!string.IsNullOrEmpty(PhysicianId) && UserSettings.Current.SyncOffice)
                {
                    note.PhysicianId = PhysicianId;
                    canSendNoteToOffice = true;
                }
                await restService.Create(note,  canSendNoteToOffice);
            }

            // Success is read from the same service instance after the call, so the instance
            // resolved above must be the one used for Update or Create.
            if (restService.IsSuccess == false)
            {
                MessageBox.SetMessage(restService);
                return false;
            }

            await Task.Delay(100);
            return true;
        }

        /// <summary>
        /// Refuses before any network call when not in edition mode, since _id would still be 0
        /// then. It returns the service's success flag and shows no message on failure.
        /// </summary>
        public async Task<bool> Delete()
        {
            if (IsEdition == false)
            {
                MessageBox.SetMessage(MessageType.Warning, "Cette note n'a pas encore été créée.");
                return false;
            }

            INoteWebService restService = MobileUnity.Resolve<INoteWebService>();
            await restService.Delete(_id, IsAppointment);
            return restService.IsSuccess;
        }

        /// <summary>
        /// PatientId comes from the patient currently chosen in SelectPatient, not from the id
        /// given at initialization. A null SelectedColor or a null key (the "Aucune" entry) gives a
        /// null SelectedColor in the NoteApi. Id is 0 for new notes.
        /// </summary>
        private NoteApi GetNote()
        {
            NoteApi note = new NoteApi
            {
                Message = Message,
                Title = NoteTitle,
                Date = Date.ToUnspecified(),
                PatientId = SelectPatient.SelectedPatient?.Id,
                Id = _id,
                IsVisibleInHome = ShowInHome,
                IsVisibleInAgenda = ShowInAgenda,
                SelectedColor = (int?) SelectedColor?.Key,
                SelectedIcons = Icons,
            };

            return note;
        }

        /// <summary>
        /// Ids of 0 or less mean no patient and leave SelectPatient as it is. Otherwise the patient
        /// is loaded from the local repository and handed to SelectPatient.
        /// </summary>
        private async Task SetPatient(int patientId)
        {
            if (patientId <= 0)
            {
                return;
            }

            PatientRepository patientRepository = MobileUnity.Resolve<PatientRepository>();
            Patient patient = await patientRepository.OnePatient(patientId);
            SelectPatient.SetPatient(patient);
        }
    }
}
