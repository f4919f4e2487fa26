using System.Collections.Generic;
using LannoTix.Models.Db;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Models.Db
{
    ///<summary>
    ///Class that represents the parameters of the physician.
    ///</summary>
    public class PhysicianParameters : ModelBaseApi
    {
        /// <summary>
        /// Statut du rdv : attending or confirmed
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public bool IsNewRdvAutomaticallyConfirmedDefault { get; set; }

        /// <summary>
        /// Nouveau patient ne peut prendre qu'un seul RDV en ligne
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        public bool NewPatientTakeOnlyOneAppointment { get; set; }

        /// <summary>
        /// Nouveau patient peux prendre 2 places consécutives
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public bool NewPatientsBookTwoSlots { get; set; }

        /// <summary>
        /// Nombre de RDV maximum à prendre en ligne dans la Semaine
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public int AppointmentMaxInAWeekDefault { get; set; }

        /// <summary>
        /// Nombre de RDV maximum à prendre en ligne
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public int AppointmentMaxToTakeDefault { get; set; }

        /// <summary>
        /// Unique id
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public string PhysicianParameterId { get; set; }

        /// <summary>
        /// Related <see cref="Physician"/>
        /// </summary>
        [JsonIgnore]
        public Physician Physician { get; set; }

        /// <summary>
        /// Délai en heures avant de pouvoir annuler
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public int DelayToCancel { get; set; }

        /// <summary>
        /// Délai en heures avant de pouvoir prendre un nouveau RDV
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public int DelayForNewAppointment { get; set; }

        /// <summary>
        /// Délai en heures avant de signaler un patiente en attente
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public int DelayToBeIdle { get; set; }

        /// <summary>
        /// Can newpatient come without his record for new appointment
        /// </summary>
        [JsonProperty(PropertyName = "j")]
        public bool IsNewPatientAccepted { get; set; }

        /// <summary>
        /// Handle QueueList
        /// </summary>
        [JsonProperty(PropertyName = "k")]
        public bool IsQueueListActive { get; set; }

        /// <summary>
        /// Libéré la place pour les patients sur liste d'attente si pas confirmé par le premier
        /// </summary>
        [JsonProperty(PropertyName = "l")]
        public bool AutoCreateSlotIfNotConfirmedByPatient { get; set; }

        /// <summary>
        /// Handle IdlePatient
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public bool IsIdlePatientToCall { get; set; }

        /// <summary>
        /// Is prior rdv required before an online appointment
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public bool IsOnlineReservationBlocked { get; set; }

        /// <summary>
        /// Office start hour
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public int StartHour { get; set; }

        /// <summary>
        /// Backing field so the setter can keep EndHour strictly after StartHour.
        /// </summary>
        private int _endHour;
        /// <summary>
        /// Office end hour
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public int EndHour
        {
            // Returns the value as clamped at assignment; it is not rechecked if StartHour changes
            // afterwards.
            get => _endHour;
            // Any value not greater than StartHour becomes StartHour + 1, so the office day is at
            // least one hour long. Example: StartHour 9, value 8 or 9 gives 10; value 18 is kept.
            // The check uses StartHour as it stands at the moment of assignment, so when both are
            // set (for instance during JSON deserialization), StartHour must be set first or a
            // valid EndHour may be replaced. Setting StartHour later never revisits EndHour, so
            // EndHour can end up at or below it.
            set => _endHour = value <= StartHour ? StartHour+1 : value;
        }

        /// <summary>
        /// Backing field so the setter can keep TimeSubdivision inside 0..12.
        /// </summary>
        private int _timeSubdivision;
        /// <summary>
        /// Office min duration for an appointment
        /// </summary>
        [JsonProperty(PropertyName = "q")]
        public int TimeSubdivision
        {
            // Always within 0..12 once the setter has run; a freshly built instance holds 0.
            get => _timeSubdivision;
            // Values below 0 or above 12 fall back to 1; 0 and 12 are kept. Example: -3 or 15
            // gives 1, 6 stays 6.
            set => _timeSubdivision = value < 0 || value > 12 ? 1 : value;
        }

        /// <summary>
        /// Agenda period
        /// </summary>
        [JsonProperty(PropertyName = "r")]
        public AgendaPeriod AgendaPeriod { get; set; }

        /// <summary>
        /// Default agenda color
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public AgendaColor DefaultAgendaColor { get; set; }

        /// <summary>
        /// Default agenda color for asset
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        public AgendaColor DefaultAssetAgendaColor { get; set; }

        /// <summary>
        /// Color associated to this physician
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public SlotColor PhysicianColor { get; set; }

        /// <summary>
        /// Is Physician Office name shown in Agenda
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public bool DisplayAgendaOffice { get; set; }

        /// <summary>
        /// Does new patient see less hours
        /// </summary>
        [JsonProperty(PropertyName = "w")]
        public bool FilterNewPatientSlots { get; set; }

        /// <summary>
        /// Start hour seen by newPatient
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public int NewPatientFilterStartHour { get; set; }

        /// <summary>
        /// Start minute seen by newPatient
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public int NewPatientFilterStartMinute { get; set; }

        /// <summary>
        /// End hour seen by newPatient
        /// </summary>
        [JsonProperty(PropertyName = "z")]
        public int NewPatientFilterEndHour { get; set; }

        /// <summary>
        /// End Minute seen by newPatient
        /// </summary>
        [JsonProperty(PropertyName = "1")]
        public int NewPatientFilterEndMinute { get; set; }

        /// <summary>
        /// Physician timeZone
        /// </summary>
        [JsonProperty(PropertyName = "2")]
        public UserTimeZone TimeZone { get; set; }

        /// <summary>
        /// When is triggered the rule to send sms
        /// </summary>
        [JsonProperty(PropertyName = "3")]
        public SmsTrigger SmsTrigger { get; set; }

        /// <summary>
        /// When is triggered the launch of the send sms
        /// </summary>
        [JsonProperty(PropertyName = "4")]
        public SmsLaunchAuthorization SmsLaunchAuthorization { get; set; }

        /// <summary>
        /// Is new patient receiving Sms
        /// </summary>
        [JsonProperty(PropertyName = "5")]
        public bool SmsForNewPatient { get; set; }

        /// <summary>
        /// Is get reminder for first appointment
        /// </summary>
        [JsonProperty(PropertyName = "6")]
        public bool SmsForFirstAppointment { get; set; }

        /// <summary>
        /// Is get reminder For Billing
        /// </summary>
        [JsonProperty(PropertyName = "7")]
        public bool SmsForBillingReminder { get; set; }

        /// <summary>
        /// Is get reminder For absents
        /// </summary>
        [JsonProperty(PropertyName = "8")]
        public bool SmsForAbsentPatient { get; set; }

        /// <summary>
        /// Add in Sms message the answer options my YES or my NO
        /// </summary>
        [JsonProperty(PropertyName = "9")]
        public bool SmsToConfirmAppointment { get; set; }

        /// <summary>
        /// Send message only if no confirmation received
        /// </summary>
        [JsonProperty(PropertyName = "aa")]
        public bool SmsNotYetConfirmedAppointment { get; set; }

        /// <summary>
        /// Patient can confirm a rdv based on Sms
        /// </summary>
        [JsonProperty(PropertyName = "ab")]
        public bool PatientCanConfirmBySms { get; set; }

        /// <summary>
        /// Patient can cancel a rdv based on Sms
        /// </summary>
        [JsonProperty(PropertyName = "ac")]
        public bool PatientCanCancelBySms { get; set; }

        /// <summary>
        /// Mail can contain physician office name
        /// </summary>
        [JsonProperty(PropertyName = "ad")]
        public bool IncludeOfficeNameInMail { get; set; }

        /// <summary>
        /// Does Patient mail must contain a signature text
        /// </summary>
        [JsonProperty(PropertyName = "ae")]
        public bool UseMailSignature { get; set; }

        /// <summary>
        /// Custom phrase appened to default mail
        /// </summary>
        [JsonProperty(PropertyName = "af")]
        public string MailSignature { get; set; }

        /// <summary>
        /// Define Sms to send to patient
        /// </summary>
        [JsonProperty(PropertyName = "ag")]
        public bool DefineSms { get; set; }

        /// <summary>
        /// Custom sms text
        /// </summary>
        [JsonProperty(PropertyName = "ah")]
        public string SmsText { get; set; }

        /// <summary>
        /// Custumed message for Online Booking
        /// </summary>
        [JsonProperty(PropertyName = "ai")]
        public string OnlineBookingMessage { get; set; }

        /// <summary>
        /// OfficeAgendaPeriod
        /// </summary>
        [JsonProperty(PropertyName = "aj")]
        public AgendaPeriod? OfficeAgendaPeriod { get; set; }

        /// <summary>
        /// Force new patient with and without appointments to enter the a motif
        /// </summary>
        [JsonProperty(PropertyName = "ak")]
        public bool ForceBookWithMotive { get; set; }

        /// <summary>
        /// Hide in booking process the duration
        /// </summary>
        [JsonProperty(PropertyName = "al")]
        public bool HideBookingDuration { get; set; }

        /// <summary>
        /// Define the height used for displaying appoint in the agenda
        /// </summary>
        [JsonProperty(PropertyName = "am")]
        public LineHeight AgendaLineHeight { get; set; }

        /// <summary>
        /// Can one appointment split one slot on two for other reservation
        /// </summary>
        [JsonProperty(PropertyName = "an")]
        public bool SplitSlot { get; set; }

        /// <summary>
        /// Whom to send rdv confirmation
        /// </summary>
        [JsonProperty(PropertyName = "ao")]
        public ConfirmationEnum OnlineConfirmation { get; set; }

        /// <summary>
        /// Envoyer un mail pour confirmer annulation d'un rdv
        /// </summary>
        [JsonProperty(PropertyName = "ap")]
        public bool CancellationConfirmation { get; set; }

        /// <summary>
        /// Patient can add a new slot for the physician
        /// </summary>
        [JsonProperty(PropertyName = "aq")]
        public bool AddNewSlot { get; set; }

        /// <summary>
        /// Hide physician in agenda
        /// </summary>
        [JsonProperty(PropertyName = "ar")]
        public bool HideInAgenda { get; set; }

        /// <summary>
        /// Inform patient of online booking by Mail
        /// </summary>
        [JsonProperty(PropertyName = "as")]
        public bool InformOnlinePatient { get; set; } = true;

        /// <summary>
        /// Does Patient mail must contain an html signature
        /// </summary>
        [JsonProperty(PropertyName = "at")]
        public bool UseHtmlMailSignature { get; set; }

        /// <summary>
        /// Custom html phrase appened to default mail
        /// </summary>
        [JsonProperty(PropertyName = "au")]
        public string HtmlMailSignature { get; set; }

        /// <summary>
        /// ShowMotiveBorder
        /// </summary>
        [JsonProperty(PropertyName = "av")]
        public bool ShowMotiveEdge { get; set; }

        /// <summary>
        /// Does Queue item will be automatic deleted when reaching EndDate by patient
        /// </summary>
        [JsonProperty(PropertyName = "aw")]
        public bool QueueListAutoRemove { get; set; } = true;

        /// <summary>
        /// QueueList Reminder period
        /// </summary>
        [JsonProperty(PropertyName = "ax")]
        public QueueListReminderPeriod QueueListReminderPeriod { get; set; }

        /// <summary>
        /// template message for queueList not confirmed reminder
        /// </summary>
        [JsonProperty(PropertyName = "ay")]
        public string QueueListReminderMessage { get; set; }

        /// <summary>
        /// Message of QueueList notifier
        /// </summary>
        [JsonProperty(PropertyName="az")]
        public string QueueListMessage { get; set; }

        /// <summary>
        /// What is called queueList on office website
        /// </summary>
        [JsonProperty(PropertyName = "ba")]
        public QueueAsMotive QueueAsMotive { get; set; }

        /// <summary>
        /// Does we notify patient on Queue when physician has rdv spot on the delay
        /// </summary>
        [JsonProperty(PropertyName = "bb")]
        public bool CancellationNotifyQueueList { get; set; }

        /// <summary>
        /// Does we notify patient who want some slots at given hours (like out of office hours)
        /// </summary>
        [JsonProperty(PropertyName = "bc")]
        public bool CancellationNotifyOfficePatient { get; set; }

        /// <summary>
        /// Does we notify patient Alert list when queue total count is 0
        /// </summary>
        [JsonProperty(PropertyName = "bd")]
        public bool CancellationNotifyAlertList { get; set; }

        /// <summary>
        /// Queue List notifications should by nothing, all, last X days
        /// </summary>
        [JsonProperty(PropertyName = "be")]
        public NotificationDelay NotifyQueueDelay { get; set; }

        /// <summary>
        /// How old should be alert list rdv to Notify someone about it
        /// </summary>
        [JsonProperty(PropertyName = "bf")]
        public NotificationDelay NotifyAlertDelay { get; set; }

        /// <summary>
        /// Message to show patient about FAD when doctor active for him
        /// </summary>
        [JsonProperty(PropertyName = "bg")]
        public string ForceActiveMessage { get; set; }

        /// <summary>
        /// Does mail show duration
        /// </summary>
        [JsonProperty(PropertyName = "bh")]
        public bool ShowDurationInMail { get; set; }

        /// <summary>
        /// Does printed rdv show duration
        /// </summary>
        [JsonProperty(PropertyName = "bi")]
        public bool ShowDurationInPrint { get; set; }

        /// <summary>
        /// Hide call button to patient
        /// </summary>
        [JsonProperty(PropertyName = "bj")]
        public bool HideContactButton { get; set; }

        /// <summary>
        /// Start Hour seen by newPatient
        /// </summary>
        [JsonIgnore]
        public string NewPatientFilterStart { get; set; }

        /// <summary>
        /// End hour seen by newPatient
        /// </summary>
        [JsonIgnore]
        public string NewPatientFilterEnd { get; set; }

        /// <summary>
        /// Builds the display strings from the stored hour and minute pairs. Call it after
        /// deserialization, because neither string is serialized and both stay null until this
        /// runs.
        /// </summary>
        public void InitializeNewPatientHourFilters()
        {
            // An hour of 0 counts as unset, so midnight cannot be chosen, and it falls back to
            // "8:00". Valid pairs are hours 1..23 and minutes 0..59. Minutes are padded to two
            // digits and hours are not: hour 9 with minute 5 gives "9:05". If either part is out
            // of range, the whole default is used.
            NewPatientFilterStart = NewPatientFilterStartHour > 0 && NewPatientFilterStartHour <= 23 &&
                                    NewPatientFilterStartMinute >= 0 && NewPatientFilterStartMinute <= 59
                ? $"{NewPatientFilterStartHour}:{NewPatientFilterStartMinute:00}"
                : "8:00";

            // Same rule as the start filter, with "17:00" as the fallback. Nothing checks that the
            // end comes after the start.
            NewPatientFilterEnd = NewPatientFilterEndHour > 0 && NewPatientFilterEndHour <= 23 &&
                                  NewPatientFilterEndMinute >= 0 && NewPatientFilterEndMinute <= 59
                ? $"{NewPatientFilterEndHour}:{NewPatientFilterEndMinute:00}"
                : "17:00";
        }
    }
}
