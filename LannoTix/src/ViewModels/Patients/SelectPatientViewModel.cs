/*
 * Holds the patient chosen on a selection screen, plus a selected flag and a display name that
 * SetPatient and ClearPatient change together.
 */
using System;
using LannoTix.Models.Db;

namespace LannoTix.ViewModels.Patients
{
    public class SelectPatientViewModel : ViewModelBase
    {
        private Patient _selectedPatient;

        public Patient SelectedPatient
        {
            get => _selectedPatient;
            set
            {
                if (Equals(_selectedPatient, value))
                    return;
                _selectedPatient = value;
                RaisePropertyChanged(nameof(SelectedPatient));
            }
        }

        private string _patientName;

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

        private bool _isPatientSelected;

        public bool IsPatientSelected
        {
            get => _isPatientSelected;
            set
            {
                if (_isPatientSelected == value)
                    return;
                _isPatientSelected = value;
                RaisePropertyChanged(nameof(IsPatientSelected));
            }
        }

        /// <summary>
        /// Sets the patient, the flag and a "LastName FirstName" name. A null patient throws while
        /// the name is built, after the patient and flag have already been set.
        /// </summary>
        public void SetPatient(Patient patient)
        {
            SelectedPatient = patient;
            IsPatientSelected = true;
            PatientName = $"{patient.LastName} {patient.FirstName}";
        }

        /// <summary>
        /// Resets all three, so the flag and the name never outlive the selection.
        /// </summary>
        public void ClearPatient()
        {
            IsPatientSelected = false;
            SelectedPatient = null;
            PatientName = null;
        }
    }
}
