/*
 * Filter categories: by motive, by timetable, or by patient queue.
 */
namespace LannoTix.Models.Enums
{
    public enum FilterType
    {
        Motive,
        TimeTable,
        PatientQueue
    }
}
