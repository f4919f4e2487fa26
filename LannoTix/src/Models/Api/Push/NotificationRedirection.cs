/*
 * Destinations a push notification can lead to: an appointment, patient pages, or an SMS reminder.
 */
namespace LannoTix.Models.Api.Push
{
    public enum NotificationRedirection
    {
        Appointment,
        Patient,
        PatientAppoitments,
        PatientNotifications,
        SmsReminder
    }
}
