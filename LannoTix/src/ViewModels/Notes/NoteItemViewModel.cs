/*
 * Bindable row for one entry of a notes list, built from either an appointment or any INote.
 * Appointment rows set IsAppointment and take their id, description and start time under a fixed
 * title. Note rows copy the id, patient, title, message, date, visibility flags, icons and color.
 * Together, Id and IsAppointment identify a row, and NotesViewModel relies on that pair to keep
 * IsExpanded across reloads. Setters raise PropertyChanged only on an actual change.
 */
using System;
using LannoTix.Interfaces.Api;
using LannoTix.Models;
using LannoTix.Models.Enums;

namespace LannoTix.ViewModels.Notes
{
    public class NoteItemViewModel : ViewModelBase
    {
        private string _title;
        private string _message;
        private DateTime _date;
        private bool _isExpanded;
        private bool _isVisibleHome;
        private bool _isVisibleInAgenda;
        private string _patientName;
        private int _icons;
        private SlotColor? _color;

        /// <summary>
        /// Appointment rows leave PatientId null, both visibility flags false, Icons 0 and Color
        /// null, so patient-name lookups skip them.
        /// </summary>
        public NoteItemViewModel(Appointment appointment)
        {
            IsAppointment = true;
            Id = appointment.Id;
            Message = appointment.Description;
            Date = appointment.StartDateTime;
            Title = "Note de rendez-vous";
        }

        public NoteItemViewModel(INote note)
        {
            Id = note.Id;
            PatientId = note.PatientId;
            Title = note.Title;
            Message = note.Message;
            Date = note.Date;
            IsVisibleHome = note.IsVisibleInHome;
            IsVisibleInAgenda = note.IsVisibleInAgenda;
            Icons = note.Icons;
            Color = note.Color;
        }

        /// <summary>
        /// Id, PatientId and IsAppointment are get-only and fixed once the constructor finishes.
        /// </summary>
        public int Id { get; }
        public int? PatientId { get; }
        public bool IsAppointment { get; }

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

        public DateTime Date
        {
            get => _date;
            set
            {
                if (DateTime.Equals(_date, value))
                    return;
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }

        /// <summary>
        /// Neither constructor sets IsExpanded, so it starts false. NotesViewModel.SetNotes then
        /// copies it from the previous row with the same Id and IsAppointment.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsVisibleHome
        {
            get => _isVisibleHome;
            set
            {
                if (_isVisibleHome == value)
                    return;
                _isVisibleHome = value;
                RaisePropertyChanged(nameof(IsVisibleHome));
            }
        }

        public bool IsVisibleInAgenda
        {
            get => _isVisibleInAgenda;
            set
            {
                if (_isVisibleInAgenda == value)
                    return;
                _isVisibleInAgenda = value;
                RaisePropertyChanged(nameof(IsVisibleInAgenda));
            }
        }

        /// <summary>
        /// Neither constructor sets PatientName; NotesViewModel fills it only for filters other
        /// than Mine.
        /// </summary>
        public string PatientName
        {
            get => _patientName;
            set
            {
                if (string.Equals(_patientName, value, StringComparison.Ordinal))
                    return;
                _patientName = value;
                RaisePropertyChanged(nameof(PatientName));
            }
        }

        /// <summary>
        /// Icons are kept here in their stored integer form.
        /// </summary>
        public int Icons
        {
            get => _icons;
            set
            {
                if (_icons == value)
                    return;
                _icons = value;
                RaisePropertyChanged(nameof(Icons));
            }
        }

        public SlotColor? Color
        {
            get => _color;
            set
            {
                // Nullable.Equals treats two nulls as equal and null versus a value as different,
                // so clearing the color raises the event once.
                if (Nullable.Equals(Color, value))
                    return;
                _color = value;
                RaisePropertyChanged(nameof(Color));
            }
        }
    }
}
