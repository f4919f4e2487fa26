/*
 * Notification events covering appointments, patients, SMS, the queue list and files. Values are
 * implicit and sequential from NewAppointment as 0, so inserting or reordering a member shifts
 * every later number. Only Message carries a Description, holding an exclamation mark.
 */
using Mobile.Core.Interfaces;
using System.ComponentModel;

namespace LannoTix.Models.Db
{
    public enum NotificationType
    {
        NewAppointment,
        NewAppointmentToConfirm,
        AppointmentToCancel,
        AppointmentCanceled,
        AppointmentNotConfirmed,
        NewLocalPatient,
        NewOnlinePatientRelation,
        NewPatientInQueueList,
        AppointmentConfirmed,
        AppointmentCancellationConfirmed,
        [Description("!")]
        Message,
        PatientAccountCreated,
        AppointmentMoved,
        Note,
        PatientArchived,
        PatientUnarchived,

        SmsReminderLaunched,
        SmsPatientCanConfirmLaunched,
        AppointmentSmsMessage,
        SmsNotSent,
        SmsMessage,

        RemovePatientFromQueueList,

        NewPatientFile,
        NewFile,
        PatientFileDeleted,
        FileDeleted,

        DocumentRequest,

        PatientDeleted,
        MailSummary,

        AppointmentDeleted,

        SmsInvitation,
        SmsCancelation,
        AppointmentReset,
        SmsSummary,

        NewFreeBooking,
        PatientLinked,
        PatientUnlinked
    }
}
