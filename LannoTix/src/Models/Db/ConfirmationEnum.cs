/*
 * Confirmation setting: defer to the patient level, yes, no, or active patients only.
 */
namespace LannoTix.Models.Db
{
    public enum ConfirmationEnum
    {
        PatientLevel,
        Yes,
        No,
        ActivePatients
    }
}
