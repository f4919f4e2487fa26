/*
 * Marks a view that exposes a SelectPatientViewModel for choosing a patient.
 */
using LannoTix.ViewModels.Patients;

namespace LannoTix.Interfaces.Views
{
    public interface ICanSelectPatient
    {
        SelectPatientViewModel SelectPatient { get; }
    }
}
