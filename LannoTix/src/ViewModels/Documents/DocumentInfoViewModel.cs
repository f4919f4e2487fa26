/*
 * Holds editable copies of an upload's title, note, patient note and patient visibility for
 * binding. Each setter raises a change notification only when the value really differs, comparing
 * strings ordinally. The model constructor copies the four values in, and UpdateTo writes them
 * back onto a given model, so edits stay here until UpdateTo is called. The parameterless
 * constructor leaves every value at its default.
 */
using LannoTix.Interfaces;

namespace LannoTix.ViewModels.Documents
{
    public class DocumentInfoViewModel : ViewModelBase
    {
        public DocumentInfoViewModel() { }

        public DocumentInfoViewModel(IUploadFile model)
        {
            Title = model.Title;
            Note = model.Note;
            PatientNote = model.PatientNote;
            IsVisibleForPatient = model.IsVisibleForPatient;
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison treats a change of letter case alone as a new value, so
                // "scan" to "Scan" still notifies.
                if (string.Equals(_title, value, System.StringComparison.Ordinal)) return;
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        private string _note;
        public string Note
        {
            get => _note;
            set
            {
                if (string.Equals(_note, value, System.StringComparison.Ordinal)) return;
                _note = value;
                RaisePropertyChanged(nameof(Note));
            }
        }

        private string _patientNote;
        public string PatientNote
        {
            get => _patientNote;
            set
            {
                if (string.Equals(_patientNote, value, System.StringComparison.Ordinal)) return;
                _patientNote = value;
                RaisePropertyChanged(nameof(PatientNote));
            }
        }

        private bool _isVisibleForPatient;
        public bool IsVisibleForPatient
        {
            get => _isVisibleForPatient;
            set
            {
                if (_isVisibleForPatient == value) return;
                _isVisibleForPatient = value;
                RaisePropertyChanged(nameof(IsVisibleForPatient));
            }
        }

        public void UpdateTo(IUploadFile model)
        {
            model.Title = Title;
            model.Note = Note;
            model.PatientNote = PatientNote;
            model.IsVisibleForPatient = IsVisibleForPatient;
        }
    }
}
