/*
 * Builds one per-SMS log row from a bulk log plus either an appointment or a bare patient id. Both
 * constructors copy the bulk log's Id, IsForOffice and Message, using 0, false and a fixed text
 * when the bulk log is null. Office-only fields are filled only when IsForOffice is true.
 * IsSuccess and SmsType are left for the caller to set.
 */
using System;
using LannoTix.Models.Enums;
using SQLite;

namespace LannoTix.Models.Db
{
    ///<summary>
    ///Represents on sms detail in SMS log
    ///</summary>
    public class SmsLogItem
    {
        /// <summary>
        /// Parameterless constructor, which SQLite needs to materialize rows read back from the
        /// table.
        /// </summary>
        public SmsLogItem()
        {
            
        }
        
        public SmsLogItem(DateTime now, SmsBulkLog smsBulkLog, Appointment appointment, string phone)
        {
            AppointmentId = appointment.Id;
            // A patient id missing on the appointment is stored as 0.
            PatientId = appointment.PatientId.GetValueOrDefault();
            SmsTraceId = smsBulkLog?.Id ?? 0;
            ReminderDate = now;
            PhoneNumber = phone;
            IsOffice = smsBulkLog?.IsForOffice ?? false;
            StartDateTime = appointment.StartDateTime;
            Status = appointment.Status;
            ErrorMessage = smsBulkLog != null ? smsBulkLog.Message : "Pas de log trouvé";

            // A null bulk log and IsForOffice false both return here, so Subject and PhysicianName
            // stay null for patient-targeted messages.
            if(smsBulkLog?.IsForOffice != true)
                return;

            Subject = appointment.Subject;
            var physician = appointment.Physician;
            if (physician != null)
            {
                // Stored as last name, space, first name; it stays null when the appointment has
                // no Physician loaded.
                PhysicianName = physician.LastName + " " + physician.FirstName;
            }
        }

        /// <summary>
        /// Variant with no appointment, so AppointmentId, StartDateTime and Status keep their
        /// default values.
        /// </summary>
        public SmsLogItem(DateTime now, SmsBulkLog smsBulkLog, int patientId, string phone, string physicianName)
        {
            PatientId = patientId;
            SmsTraceId = smsBulkLog?.Id ?? 0;
            ReminderDate = now;
            PhoneNumber = phone;
            IsOffice = smsBulkLog?.IsForOffice ?? false;
            ErrorMessage = smsBulkLog != null ? smsBulkLog.Message : "Pas de log trouvé";
            if(smsBulkLog?.IsForOffice != true)
                return;
            PhysicianName = physicianName;
        }
        
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        [Ignore]
        public Appointment Appointment { get; set; }

        public int AppointmentId { get; set; }

        public int PatientId { get; set; }

        public int SmsTraceId { get; set; }

        public DateTime ReminderDate { get; set; }

        public string PhoneNumber { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsOffice { get; set; }
        
        public string Subject { get; set; }
        
        public string PhysicianName { get; set; }
        
        public AppointmentStatus Status { get; set; }
        
        public DateTime StartDateTime { get; set; }
        
        public SmsType SmsType { get; set; }
    }
}
