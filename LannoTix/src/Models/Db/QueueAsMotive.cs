/*
 * Three-way setting: no, yes, or only for new patients.
 */
namespace LannoTix.Models.Db
{
    public enum QueueAsMotive
    {
        No,
        Yes,
        OnlyNewPatients
    }
}
