/*
 * Who produced a notification: a physician, a patient, the server, or anyone else.
 */
namespace LannoTix.Models.Db
{
    public enum NotificationAuthor
    {
        Physician,
        Patient,
        Server,
        Other
    }
}
