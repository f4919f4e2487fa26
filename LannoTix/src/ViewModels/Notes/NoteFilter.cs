/*
 * Note list filter: today, mine, or patients.
 */
namespace LannoTix.ViewModels.Notes
{
    public enum NoteFilter
    {
        Today,
        Mine,
        Patients
    }
}
