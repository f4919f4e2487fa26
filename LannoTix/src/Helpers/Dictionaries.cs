    /*
     * Holds the app's fixed lookup tables, all static readonly fields built once by the type
     * initializer, plus two methods that pick an appointment slot's background and text colors.
     * Both methods switch on AppointmentStatus. For non-private slots they pass one of the
     * per-SlotColor tables built from MaterialTheme.SlotColorsList to MaterialTheme.GetColor. The
     * type initializer fills those tables before either method can run. The other tables map enums
     * to French labels, composite-format templates with {0}, {1} and {2} placeholders, colors and
     * AwesomeCharV5 glyphs. Static field initializers run in textual order, so a table built from
     * another must stay below it.
     */
    #nullable enable
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Views.AwesomeV5;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LannoTix.Helpers
{
    /// <summary>
    /// Every table is shared process-wide. Readonly fixes only the references, so the contents of
    /// fields typed as concrete Dictionary or List can still be changed by any caller, and every
    /// later reader sees the change. Fields exposed as IReadOnlyDictionary or IEnumerable give
    /// callers no add or set through that type.
    /// </summary>
    public static class Dictionaries
    {
        #region Complex

        /// <summary>
        /// These fixed colors are used in this class only for private slots and, for GrayColor, for
        /// Available and unlisted statuses. Each is parsed from hex once at type initialization
        /// rather than on every call.
        /// </summary>
        private static readonly Color LightGreenColor = Color.FromHex("#b3e4ab");
        private static readonly Color GreenColor = Color.FromHex("#79D06A");
        private static readonly Color GrayColor = Color.FromHex("#e1e1e1");

        /// <summary>
        /// Groups statuses into four bands: ToBeConfirmed/ToBeCancelled,
        /// Confirmed/InWaitingRoow/Present, NotConfirmed/Cancelled/Absent, and Available with
        /// everything else. Private slots in the first two bands get a fixed color instead of the
        /// palette. The third band ignores isPrivate. Example: Confirmed with isPrivate false
        /// returns MaterialTheme.GetColor(ConfirmedSlotColors, color), while the same status with
        /// isPrivate true returns GreenColor and never reads color.
        /// </summary>
        public static Color AppointmentStatusBackgroundColor(AppointmentStatus status, SlotColor color, bool isPrivate)
        {
            switch (status)
            {
                // Both statuses read the to-be-confirmed palette, so a slot awaiting cancellation
                // is drawn exactly like one awaiting confirmation.
                case AppointmentStatus.ToBeConfirmed:
                case AppointmentStatus.ToBeCancelled:
                    return isPrivate
                        ? LightGreenColor
                        : MaterialTheme.GetColor(ToBeConfirmedSlotColors, color);
                // InWaitingRoow and Present slots share the confirmed palette, so their
                // backgrounds match a plain Confirmed slot with the same SlotColor.
                case AppointmentStatus.Confirmed:
                case AppointmentStatus.InWaitingRoow:
                case AppointmentStatus.Present:
                    return isPrivate
                        ? GreenColor
                        : MaterialTheme.GetColor(ConfirmedSlotColors, color);
                // isPrivate is not consulted for this band: a private cancelled, refused or absent
                // slot gets the same palette color as any other slot with that SlotColor.
                case AppointmentStatus.NotConfirmed:
                case AppointmentStatus.Cancelled:
                case AppointmentStatus.Absent:
                    return MaterialTheme.GetColor(CancelledSlotColors, color);
                // Available and any status not listed above, including an integer cast to
                // AppointmentStatus outside its named members, reach GrayColor. The color argument
                // is ignored here.
                case AppointmentStatus.Available:
                    return GrayColor;
                default:
                    return GrayColor;
            }
        }
        
        /// <summary>
        /// Mirrors AppointmentStatusBackgroundColor case by case, so each background has a matching
        /// foreground. A status added to one switch needs the same band in the other, or text and
        /// background come from different palettes. Private slots in the first two bands get
        /// Color.Black, the text drawn over LightGreenColor and GreenColor. Example: ToBeCancelled
        /// with isPrivate false reads ToBeConfirmedSlotTextColors for color.
        /// </summary>
        public static Color AppointmentStatusTextColor(AppointmentStatus status, SlotColor color, bool isPrivate)
        {
            switch (status)
            {
                case AppointmentStatus.ToBeConfirmed:
                case AppointmentStatus.ToBeCancelled:
                    return isPrivate 
                        ? Color.Black
                        : MaterialTheme.GetColor(ToBeConfirmedSlotTextColors, color);
                // Same grouping as the background switch: waiting-room and present slots take the
                // confirmed text palette.
                case AppointmentStatus.Confirmed:
                case AppointmentStatus.InWaitingRoow:
                case AppointmentStatus.Present:
                    return isPrivate 
                        ? Color.Black
                        : MaterialTheme.GetColor(ConfirmedSlotTextColors, color);
                // Like the background, the cancelled band ignores isPrivate and always reads
                // CancelledSlotTextColors.
                case AppointmentStatus.NotConfirmed:
                case AppointmentStatus.Cancelled:
                case AppointmentStatus.Absent:
                    return MaterialTheme.GetColor(CancelledSlotTextColors, color);
                // Black on GrayColor for Available and for any unlisted status, without reading
                // the palette.
                case AppointmentStatus.Available:
                    return Color.Black;
                default:
                    return Color.Black;
            }
        }
        #endregion
        
        /// <summary>
        /// Ordered list of three statuses, each with a French label and a color, exposed as
        /// IEnumerable so this reference offers enumeration only. Its colors for Confirmed and
        /// ToBeConfirmed are separate literals from those in CalendarStatisticDictionary, so
        /// editing one table leaves the other unchanged. Only Available uses Color.Silver in both.
        /// </summary>
        public static readonly IEnumerable<CalendarStatisticType> CalendarStatisticLabels
            = new List<CalendarStatisticType>
            {
                new CalendarStatisticType(AppointmentStatus.Available, "Disponibles", Color.Silver),
                new CalendarStatisticType(AppointmentStatus.Confirmed, "Confirmés", Color.FromHex("#03A9F4")),
                new CalendarStatisticType(AppointmentStatus.ToBeConfirmed, "À confirmer", Color.FromHex("#81D4FA")),
            };

        /// <summary>
        /// Color per status for the same three statuses, looked up by key. Any other
        /// AppointmentStatus, such as Cancelled, is absent: the indexer throws KeyNotFoundException
        /// for it, while TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<AppointmentStatus, Color> CalendarStatisticDictionary = new Dictionary<AppointmentStatus, Color>
        {
            [AppointmentStatus.Available] = Color.Silver,
            [AppointmentStatus.Confirmed] = Color.FromHex("#3EC4EF"),
            [AppointmentStatus.ToBeConfirmed] = Color.FromHex("#8FE4FF"),
        };


        /// <summary>
        /// French label per PhoneNumberType. It must stay above PhoneNumberTypeDescriptionList,
        /// because static initializers run in textual order. If the list came first, Select would
        /// receive a null source and throw ArgumentNullException, which would surface as a
        /// TypeInitializationException on the first use of Dictionaries.
        /// </summary>
        public static readonly Dictionary<PhoneNumberType, string> PhoneNumberTypeDescription
            = new Dictionary<PhoneNumberType, string>
            {
                [PhoneNumberType.Biper] = "Bipeur",
                [PhoneNumberType.ConsultingRoom] = "Cabinet",
                [PhoneNumberType.House] = "Domicile",
                [PhoneNumberType.HouseFax] = "Fax domicile",
                [PhoneNumberType.Main] = "Principal",
                [PhoneNumberType.Mobile] = "Portable",
                [PhoneNumberType.Office] = "Bureau",
                [PhoneNumberType.OfficeFax] = "Fax bureau",
                [PhoneNumberType.Other] = "Autre",
            };


        /// <summary>
        /// Snapshot of PhoneNumberTypeDescription as PhoneTypeOption items, taken once at type
        /// initialization, so later edits to the dictionary do not reach this list. Item order
        /// follows the dictionary's enumeration order. Dictionary does not formally promise that
        /// order, though for a table filled once without removals it matches the entries above:
        /// Biper first, Other last.
        /// </summary>
        public static readonly List<PhoneTypeOption> PhoneNumberTypeDescriptionList
            = PhoneNumberTypeDescription.Select(x => new PhoneTypeOption(x.Key, x.Value)).ToList();
        
        /// <summary>
        /// French display name per CountryEnum, eight entries. A country value not listed makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<CountryEnum, string> CountryToString
            = new Dictionary<CountryEnum, string>
            {
                [CountryEnum.France] = "France",
                [CountryEnum.Swiss] = "Suisse",
                [CountryEnum.Belgium] = "Belgique",
                [CountryEnum.Tunisia] = "Tunisie",
                [CountryEnum.Algeria] = "Algérie",
                [CountryEnum.Marocco] = "Maroc",
                [CountryEnum.Canada] = "Canada",
                [CountryEnum.Luxembourg] = "Luxembourg",
            };

        /// <summary>
        /// Typed as the non-generic IDictionary, so the indexer takes and returns object and
        /// callers must cast the result to string. A missing key, or a key of another type, returns
        /// null here instead of throwing. It covers the same nine statuses the two color switches
        /// name.
        /// </summary>
        public static readonly IDictionary AppointmentStatusTitle = new Dictionary<AppointmentStatus, string>
        {
            [AppointmentStatus.Available] = "Libre",
            [AppointmentStatus.Cancelled] = "Annulé",
            [AppointmentStatus.Confirmed] = "Confirmé",
            [AppointmentStatus.NotConfirmed] = "Refusé",
            [AppointmentStatus.ToBeCancelled] = "À annuler",
            [AppointmentStatus.ToBeConfirmed] = "À confirmer",
            [AppointmentStatus.Absent] = "Absent",
            [AppointmentStatus.Present] = "Présent",
            [AppointmentStatus.InWaitingRoow] = "En salle d'attente",
        };
         
        /// <summary>
        /// Short French heading per NotificationType, 37 entries. It is the only notification table
        /// here with an entry for every key that appears in any of the others.
        /// AppointmentSmsMessage and SmsMessage share a title, as do PatientFileDeleted and
        /// FileDeleted, so the title alone cannot tell those pairs apart.
        /// </summary>
        public static readonly Dictionary<NotificationType, string> NotificationTypeToTitle
            = new Dictionary<NotificationType, string>
            {
                [NotificationType.NewAppointment] = "Nouveau rendez-vous",
                [NotificationType.NewAppointmentToConfirm] = "Nouveau rendez-vous (à confirmer)",
                [NotificationType.AppointmentCanceled] = "Annulation",
                [NotificationType.AppointmentConfirmed] = "Confirmation",
                [NotificationType.AppointmentCancellationConfirmed] = "Annulation confirmée",
                [NotificationType.AppointmentToCancel] = "Annulation à confirmer",
                [NotificationType.AppointmentNotConfirmed] = "Rendez-vous non accepté",
                [NotificationType.NewLocalPatient] = "Création fiche",
                [NotificationType.NewOnlinePatientRelation] = "Nouveau patient en ligne",
                [NotificationType.NewPatientInQueueList] = "Liste d\'attente",
                [NotificationType.Message] = "Message",
                [NotificationType.PatientAccountCreated] = "Compte créé",
                [NotificationType.AppointmentMoved] = "Rendez-vous déplacé",
                [NotificationType.Note] = "Note",
                [NotificationType.PatientArchived] = "Patient archivé",
                [NotificationType.PatientUnarchived] = "Patient désarchivé",
                [NotificationType.SmsReminderLaunched] = "Rappel SMS",
                [NotificationType.SmsPatientCanConfirmLaunched] = "Proposition de RDV par SMS",
                [NotificationType.AppointmentSmsMessage] = "Message SMS",
                [NotificationType.SmsMessage] = "Message SMS",
                [NotificationType.SmsNotSent] = "SMS non envoyé",
                [NotificationType.RemovePatientFromQueueList] = "Retrait liste d\'attente",
                [NotificationType.NewPatientFile] = "Nouveau document",
                [NotificationType.NewFile] = "Nouveau document personnel",
                [NotificationType.PatientFileDeleted] = "Document supprimé",
                [NotificationType.FileDeleted] = "Document supprimé",
                [NotificationType.DocumentRequest] = "Demande de document",
                [NotificationType.PatientDeleted] = "Patient supprimé",
                [NotificationType.MailSummary] = "Mail récapitulatif",
                [NotificationType.AppointmentDeleted] = "Rendez-vous supprimé",
                [NotificationType.SmsInvitation] = "Invitation par SMS",
                [NotificationType.SmsCancelation] = "Annulation par SMS",
                [NotificationType.AppointmentReset] = "Rendez-vous remis",
                [NotificationType.SmsSummary] = "Sms récapitulatif",
                [NotificationType.NewFreeBooking] = "Nouvelle réservation libre",
                [NotificationType.PatientLinked] = "Nouvelle relation",
                [NotificationType.PatientUnlinked] = "Relation supprimée",
                
            };
        
        /// <summary>
        /// Short subtitle template per NotificationType using only {0} and {1}, so formatting any
        /// entry needs at most two arguments. Indices are positional, whatever order they appear in
        /// the text; an entry may use {1} without {0}. Many entries are empty and format to an
        /// empty string. There is no AppointmentSmsMessage key, so the indexer throws
        /// KeyNotFoundException for that type, unlike the title table.
        /// </summary>
        public static readonly Dictionary<NotificationType, string> NotificationTypeToDescription = new Dictionary<NotificationType, string>
        {
            [NotificationType.NewAppointment] = "le {0}",
            [NotificationType.NewAppointmentToConfirm] = "le {0}",
            [NotificationType.AppointmentCanceled] = "le {0}",
            [NotificationType.AppointmentConfirmed] = "le {0}",
            [NotificationType.AppointmentCancellationConfirmed] = "le {0}",
            [NotificationType.AppointmentToCancel] = "le {0}",
            [NotificationType.AppointmentNotConfirmed] = "le {0}",
            [NotificationType.NewLocalPatient] = "{1}",
            [NotificationType.NewOnlinePatientRelation] = "{1}",
            [NotificationType.NewPatientInQueueList] = "{1}",
            [NotificationType.Message] = "{1}",
            [NotificationType.PatientAccountCreated] = "{1}",
            [NotificationType.AppointmentMoved] = "au {0}",
            [NotificationType.Note] =  "le {0}",
            [NotificationType.PatientArchived] = "{1} le {0}",
            [NotificationType.PatientUnarchived] =  "{1} le {0}",
            [NotificationType.SmsReminderLaunched] =  "le {0} à {1}",
            [NotificationType.SmsPatientCanConfirmLaunched] =  "le {0} à {1}",
            [NotificationType.SmsMessage] = "le {0} à {1}",
            [NotificationType.SmsNotSent] =  "le {0} à {1}",
            [NotificationType.RemovePatientFromQueueList] =  "{1}",
            [NotificationType.NewPatientFile] =  "Pour {1}",
            [NotificationType.NewFile] =  "",
            [NotificationType.PatientFileDeleted] =  "",
            [NotificationType.FileDeleted] =  "",
            [NotificationType.DocumentRequest] =  "",
            [NotificationType.PatientDeleted] =  "",
            [NotificationType.MailSummary] =  "",
            [NotificationType.AppointmentDeleted] =  "",
            [NotificationType.SmsInvitation] =  "",
            [NotificationType.SmsCancelation] =  "",
            [NotificationType.AppointmentReset] =  "",
            [NotificationType.SmsSummary] =  "",
            [NotificationType.NewFreeBooking] =  "",
            [NotificationType.PatientLinked] =  "",
            [NotificationType.PatientUnlinked] =  "",
            
        };
        
        /// <summary>
        /// Full second-person sentence ("Vous avez ...") per NotificationType, covering the same 37
        /// keys as the title table. Several templates reach {2}: SmsMessage, SmsNotSent,
        /// PatientDeleted and the linking entries. With string.Format, an index at or past the
        /// argument count throws FormatException, while unused extra arguments are ignored.
        /// Example: AppointmentMoved with arguments A and B gives "Vous avez déplacé un rendez-vous
        /// avec B au A".
        /// </summary>
        public static readonly  Dictionary<NotificationType, string> NotificationTypePhysicianViewPhysicianAuthor = new Dictionary<NotificationType, string>
        {
            [NotificationType.NewAppointment] = "Vous avez ajouté un rendez-vous avec {1} le {0}.",
            [NotificationType.NewAppointmentToConfirm] = "Vous avez ajouté un rendez-vous (non confirmé) avec {1} le {0}.",
            [NotificationType.AppointmentCanceled] = "Vous avez annulé le rendez-vous du {0} avec {1}.",
            [NotificationType.AppointmentConfirmed] = "Vous avez confirmé le rendez-vous du {0} avec {1}.",
            [NotificationType.AppointmentCancellationConfirmed] = "Vous avez confirmé l'annulation du rendez-vous du {0} avec {1}.",
            [NotificationType.AppointmentToCancel] = "Vous avez annulé le rendez-vous du {0} avec {1}. Confirmation requise.",
            [NotificationType.AppointmentNotConfirmed] = "Vous avez rejeté la demande de rendez-vous du {0} avec {1}",
            [NotificationType.NewLocalPatient] = "Vous avez ajouté un nouveau patient {1} à votre patientèle.",
            [NotificationType.NewOnlinePatientRelation] = "Vous avez rajouté un nouveau patient en ligne {1}.",
            [NotificationType.NewPatientInQueueList] = "Vous avez mis le patient {1} sur liste d\'attente.",
            [NotificationType.Message] = "Vous avez envoyé un message à {1}.",
            [NotificationType.PatientAccountCreated] = "Vous avez créé un compte à {1}.",
            [NotificationType.AppointmentMoved] = "Vous avez déplacé un rendez-vous avec {1} au {0}",
            [NotificationType.Note] = "Vous avez ajouté une note",
            [NotificationType.PatientArchived] = "Vous avez archivé {1}.",
            [NotificationType.PatientUnarchived] = "Vous avez désarchivé {1}.",
            [NotificationType.SmsReminderLaunched] = "Un rappel SMS a été envoyé à {1} pour le rendez-vous du {0}.",
            [NotificationType.SmsPatientCanConfirmLaunched] =  "Vous avez envoyé un SMS afin de proposer le rendez-vous du {0} à {1}.",
            [NotificationType.AppointmentSmsMessage] =  "À {1} : \"{2}\"",
            [NotificationType.SmsMessage] =  "À {1} : \"{2}\"",
            [NotificationType.SmsNotSent] =  "Raison : {2}",
            [NotificationType.RemovePatientFromQueueList] =  "Vous avez retiré le patient {1} de votre liste d\'attente.",
            [NotificationType.NewPatientFile] =  "Vous avez ajouté un nouveau document pour {1}",
            [NotificationType.NewFile] =  "Vous avez ajouté un nouveau document personnel",
            [NotificationType.PatientFileDeleted] =  "Vous avez supprimé un document de {1}.",
            [NotificationType.FileDeleted] = "Vous avez supprimé un de vos documents",
            [NotificationType.DocumentRequest] =  "Vous avez demandé un document à {1}.",
            [NotificationType.PatientDeleted] =  "Vous avez supprimé un patient. {2}",
            [NotificationType.MailSummary] =  "Vous avez envoyé un mail récapitulatif à {1}",
            [NotificationType.AppointmentDeleted] =  "Vous avez supprimé le rendez-vous du {0} avec {1}.",
            [NotificationType.SmsInvitation] =  "Vous avez invité {1} pas SMS à créer un compte en ligne.",
            [NotificationType.SmsCancelation] =  "Vous avez informé par SMS l'annulation du rdv du {0} avec {1}.",
            [NotificationType.AppointmentReset] =  "Vous avez remis le rendez-vous du {0} avec {1}.",
            [NotificationType.SmsSummary] =  "Vous avez envoyé un sms récapitulatif à {1}",
            [NotificationType.NewFreeBooking] =  "Vous avez ajouté un rendez-vous avec {1} le {0}.",
            [NotificationType.PatientLinked] =  "{1} peut prendre des rendez-vous pour {2}",
            [NotificationType.PatientUnlinked] =  "{1} ne peut plus prendre de rendez-vous pour {2}",
        };
        
        /// <summary>
        /// Templates worded for private appointments. Most drop placeholders, though some keep {1},
        /// for example PatientArchived, SmsMessage and DocumentRequest, and none uses {2}. It holds
        /// 33 keys. AppointmentSmsMessage, AppointmentDeleted, SmsInvitation and SmsCancelation are
        /// absent, so the indexer throws KeyNotFoundException for them, while TryGetValue returns
        /// false.
        /// </summary>
        public static readonly  Dictionary<NotificationType, string> NotificationPrivatePhysicianAuthor = new Dictionary<NotificationType, string>
        {
            [NotificationType.NewAppointment] = "Vous avez ajouté un rendez-vous privé le {0}.",
            [NotificationType.NewAppointmentToConfirm] = "Vous avez ajouté un rendez-vous privé (non confirmé) le {0}.",
            [NotificationType.AppointmentCanceled] = "Vous avez annulé votre rendez-vous privé du {0}.",
            [NotificationType.AppointmentConfirmed] = "Vous avez confirmé votre rendez-vous privé du {0}.",
            [NotificationType.AppointmentCancellationConfirmed] = "Vous avez confirmé l'annulation de votre rendez-vous privé du {0}.",
            [NotificationType.AppointmentToCancel] = "Vous avez annulé votre rendez-vous privé du {0}. Confirmation requise.",
            [NotificationType.AppointmentNotConfirmed] = "Vous avez annulé votre rendez-vous privé du {0}",
            [NotificationType.NewLocalPatient] = "Vous avez ajouté un nouveau patient à votre patientèle.",
            [NotificationType.NewOnlinePatientRelation] = "Vous avez rajouté un nouveau patient en ligne.",
            [NotificationType.NewPatientInQueueList] = "Vous avez mis le patient sur liste d\'attente.",
            [NotificationType.Message] = "Vous avez envoyé un message.",
            [NotificationType.PatientAccountCreated] = "Vous avez créé un compte.",
            [NotificationType.AppointmentMoved] = "Vous avez déplacé votre rendez-vous privé au {0}",
            [NotificationType.Note] = "Vous avez ajouté une note",
            [NotificationType.PatientArchived] = "Vous avez archivé {1}.",
            [NotificationType.PatientUnarchived] = "Vous avez désarchivé {1}.",
            [NotificationType.SmsReminderLaunched] =  "La plateforme a envoyé un SMS de rappel à {1}.",
            [NotificationType.SmsPatientCanConfirmLaunched] =  "La plateforme a envoyé un SMS afin de proposer le rendez-vous à {1}.",
            [NotificationType.SmsMessage] =  "Vous avez reçu un message SMS de {1}",
            [NotificationType.SmsNotSent] =  "Raison",
            [NotificationType.RemovePatientFromQueueList] =  "Vous avez retiré le patient de la liste d\'attente.",
            [NotificationType.NewPatientFile] =  "Vous avez ajouté un nouveau document à votre rendez-vous privé.",
            [NotificationType.NewFile] =  "Vous avez ajouté un nouveau document.",
            [NotificationType.PatientFileDeleted] =  "Vous avez ajouté supprimé document pour votre rendez-vous privé",
            [NotificationType.FileDeleted] =  "Vous avez ajouté supprimé document pour votre rendez-vous privé",
            [NotificationType.DocumentRequest] =  "Vous avez demandé un document à {1}.",
            [NotificationType.PatientDeleted] =  "Vous avez supprimé un patient.",
            [NotificationType.MailSummary] =  "Vous avez envoyé un mail récapitulatif",
            [NotificationType.AppointmentReset] =  "Votre praticien a remis votre rendez-vous",
            [NotificationType.SmsSummary] =  "SMS récapitulatif",
            [NotificationType.NewFreeBooking] =  "Vous avez ajouté un rendez-vous privé le {0}.",
            [NotificationType.PatientLinked] =  "Nouvelle relation",
            [NotificationType.PatientUnlinked] =  "Relation supprimée",
           
        };

        /// <summary>
        /// Mostly third-person sentences with {1} as the subject, covering the same 37 keys as the
        /// title table. Some entries have no placeholder (PatientArchived, AppointmentDeleted) and
        /// two are empty (PatientAccountCreated, AppointmentMoved); these format to themselves.
        /// AppointmentSmsMessage uses {1}, {0} and {2} together, so it needs three arguments.
        /// </summary>
        public static readonly Dictionary<NotificationType, string> NotificationTypePhysicianViewPatientAuthor
            = new Dictionary<NotificationType, string>
            {
                [NotificationType.NewAppointment] =
                    "{1} a ajouté un nouveau rendez-vous le {0}. (confirmé automatiquement pour ce patient)",
                [NotificationType.NewAppointmentToConfirm] = "{1} a ajouté un rendez-vous non confirmé le {0}.",
                [NotificationType.AppointmentConfirmed] = "{1} a confirmé le rendez-vous du {0}.",
                [NotificationType.AppointmentCanceled] = "{1} a confirmé l'annulation du rendez-vous du {0}.",
                [NotificationType.AppointmentCancellationConfirmed] = "{1} a confirmé l'annulation du rendez-vous du {0}.",
                [NotificationType.AppointmentToCancel] = "{1} a annulé le rendez-vous du {0}. Confirmez l'annulation.",
                [NotificationType.AppointmentNotConfirmed] = "{1} a décliné la demande de rendez-vous le {0}",
                [NotificationType.NewLocalPatient] = "Vous avez un nouveau patient {1}.",
                [NotificationType.NewOnlinePatientRelation] = "Un nouveau patient ({1}) s\'est mis en relation avec vous.",
                [NotificationType.NewPatientInQueueList] = "Un nouveau patient {1} s\'est mis sur liste d\'attente.",
                [NotificationType.Message] = "{1} vous a envoyé un message.",
                [NotificationType.PatientAccountCreated] = "",
                [NotificationType.AppointmentMoved] = "",
                [NotificationType.Note] = "{1} a ajouté une note",
                [NotificationType.PatientArchived] = "Archivé.",
                [NotificationType.PatientUnarchived] = "Désarchivé.",
                [NotificationType.SmsReminderLaunched] = "La plateforme a envoyé un SMS de rappel à {1}.",
                [NotificationType.SmsPatientCanConfirmLaunched] = "La plateforme a envoyé un SMS afin de proposer le rendez-vous à {1}.",
                [NotificationType.AppointmentSmsMessage] = "De {1} (rdv du {0}) : \"{2}\"",
                [NotificationType.SmsMessage] = "De {1} : \"{2}\"",
                [NotificationType.SmsNotSent] = "Raison : {2}",
                [NotificationType.RemovePatientFromQueueList] = "Le patient {1} a été retiré de la liste d\'attente.",
                [NotificationType.NewPatientFile] = "{1} vous a envoyé un nouveau document.",
                [NotificationType.NewFile] = "Vous avez ajouté un nouveau document",
                [NotificationType.PatientFileDeleted] = "{1} a supprimé un document.",
                [NotificationType.FileDeleted] = "{1} a supprimé un de vos documents.",
                [NotificationType.DocumentRequest] = "Vous avez demandé un document à {1}.",
                [NotificationType.PatientDeleted] = "Vous avez supprimé un patient. {1}",
                [NotificationType.MailSummary] = "Vous avez envoyé un mail récapitulatif à {1}",
                [NotificationType.AppointmentDeleted] = "Rendez-vous supprimé",
                [NotificationType.SmsInvitation] = "Rendez-vous supprimé",
                [NotificationType.SmsCancelation] = "Rendez-vous supprimé",
                [NotificationType.AppointmentReset] = "Rendez-vous remis",
                [NotificationType.SmsSummary] = "SMS récapitulatif",
                [NotificationType.NewFreeBooking] = "{1} a ajouté un nouveau rendez-vous le {0}. (Réservation libre)",
                [NotificationType.PatientLinked] = "Nouvelle relation",
                [NotificationType.PatientUnlinked] = "Relation supprimée",
            };

        /// <summary>
        /// AwesomeCharV5 glyph per NotificationType for the same 37 keys as the title table.
        /// Several types share a glyph, so the icon alone does not identify the type. The three
        /// cancellation types all use CalendarMinus, and RemovePatientFromQueueList and
        /// AppointmentReset both use RotateRight.
        /// </summary>
        public static readonly Dictionary<NotificationType, AwesomeCharV5> NotificationTypeIconChar
            = new Dictionary<NotificationType, AwesomeCharV5>
            {
                [NotificationType.NewAppointment] = AwesomeCharV5.CalendarPlus,
                [NotificationType.NewAppointmentToConfirm] = AwesomeCharV5.CalendarPlus,
                [NotificationType.AppointmentConfirmed] = AwesomeCharV5.Check,
                [NotificationType.AppointmentCanceled] = AwesomeCharV5.CalendarMinus,
                [NotificationType.AppointmentCancellationConfirmed] = AwesomeCharV5.CalendarMinus,
                [NotificationType.AppointmentToCancel] = AwesomeCharV5.CalendarMinus,
                [NotificationType.AppointmentNotConfirmed] = AwesomeCharV5.Xmark,
                [NotificationType.NewLocalPatient] = AwesomeCharV5.UserPlus,
                [NotificationType.NewOnlinePatientRelation] = AwesomeCharV5.UserPlus,
                [NotificationType.NewPatientInQueueList] = AwesomeCharV5.ClockRotateLeft,
                [NotificationType.Message] = AwesomeCharV5.EnvelopeOpenText,
                [NotificationType.PatientAccountCreated] = AwesomeCharV5.IdCard,
                [NotificationType.AppointmentMoved] = AwesomeCharV5.CalendarDay,
                [NotificationType.Note] = AwesomeCharV5.SquarePen,
                [NotificationType.PatientArchived] = AwesomeCharV5.Archive,
                [NotificationType.PatientUnarchived] = AwesomeCharV5.RecycleV6Solid,
                [NotificationType.SmsReminderLaunched] = AwesomeCharV5.Bell,
                [NotificationType.SmsPatientCanConfirmLaunched] = AwesomeCharV5.CalendarCircleExclamationSolid,
                [NotificationType.AppointmentSmsMessage] = AwesomeCharV5.EnvelopeOpenText,
                [NotificationType.SmsMessage] = AwesomeCharV5.EnvelopeOpenText,
                [NotificationType.SmsNotSent] = AwesomeCharV5.Exclamation,
                [NotificationType.RemovePatientFromQueueList] = AwesomeCharV5.RotateRight,
                [NotificationType.NewPatientFile] = AwesomeCharV5.FileV6Regular,
                [NotificationType.NewFile] = AwesomeCharV5.FileV6Regular,
                [NotificationType.PatientFileDeleted] = AwesomeCharV5.TrashCan,
                [NotificationType.FileDeleted] = AwesomeCharV5.TrashCan,
                [NotificationType.DocumentRequest] = AwesomeCharV5.SquareArrowUpRight ,
                [NotificationType.PatientDeleted] = AwesomeCharV5.UserMinus ,
                [NotificationType.MailSummary] = AwesomeCharV5.Envelope ,
                [NotificationType.AppointmentDeleted] = AwesomeCharV5.CalendarXmark ,
                [NotificationType.SmsInvitation] = AwesomeCharV5.CommentDots,
                [NotificationType.SmsCancelation] = AwesomeCharV5.CommentSms,
                [NotificationType.AppointmentReset] = AwesomeCharV5.RotateRight,
                [NotificationType.SmsSummary] = AwesomeCharV5.Sms,
                [NotificationType.NewFreeBooking] = AwesomeCharV5.CalendarPlus,
                [NotificationType.PatientLinked] = AwesomeCharV5.Shield,
                [NotificationType.PatientUnlinked] = AwesomeCharV5.ShieldXmark,
            };



        /// <summary>
        /// Each slot table below projects one string property of every MaterialTheme.SlotColorsList
        /// entry, keyed by its SlotColor, and enumerates the list once per table. If two entries
        /// share a SlotColor, ToDictionary throws ArgumentException during type initialization, so
        /// any later use of Dictionaries fails with TypeInitializationException. The color methods
        /// above pass this table to MaterialTheme.GetColor for Confirmed, InWaitingRoow and
        /// Present.
        /// </summary>
        public static readonly IReadOnlyDictionary<SlotColor, string> ConfirmedSlotColors
            = MaterialTheme.SlotColorsList.ToDictionary(x => x.SlotColor, x => x.Confirmed);
        
        /// <summary>
        /// Foreground counterpart of ConfirmedSlotColors, read by AppointmentStatusTextColor for
        /// the same three statuses.
        /// </summary>
        public static readonly IReadOnlyDictionary<SlotColor, string> ConfirmedSlotTextColors
            = MaterialTheme.SlotColorsList.ToDictionary(x => x.SlotColor, x => x.ConfirmedText);
        
        /// <summary>
        /// Read by AppointmentStatusBackgroundColor for both ToBeConfirmed and ToBeCancelled on
        /// non-private slots.
        /// </summary>
        public static readonly IReadOnlyDictionary<SlotColor, string> ToBeConfirmedSlotColors
            = MaterialTheme.SlotColorsList.ToDictionary(x => x.SlotColor, x => x.ToBeConfirmed);
        
        /// <summary>
        /// Foreground counterpart of ToBeConfirmedSlotColors, read by AppointmentStatusTextColor
        /// for ToBeConfirmed and ToBeCancelled.
        /// </summary>
        public static readonly IReadOnlyDictionary<SlotColor, string> ToBeConfirmedSlotTextColors
            = MaterialTheme.SlotColorsList.ToDictionary(x => x.SlotColor, x => x.ToBeConfirmedText);
        
        /// <summary>
        /// Read for NotConfirmed, Cancelled and Absent whatever the isPrivate argument.
        /// </summary>
        public static readonly IReadOnlyDictionary<SlotColor, string> CancelledSlotColors
            = MaterialTheme.SlotColorsList.ToDictionary(x => x.SlotColor, x => x.Cancelled);
        
        /// <summary>
        /// Built the same way as the others, but both color methods above return fixed colors for
        /// Available rather than reading this table.
        /// </summary>
        public static readonly IReadOnlyDictionary<SlotColor, string> AvailableSlotColors
            = MaterialTheme.SlotColorsList.ToDictionary(x => x.SlotColor, x => x.Available);
        
        /// <summary>
        /// Foreground counterpart of CancelledSlotColors, read for the cancelled band whatever the
        /// isPrivate argument.
        /// </summary>
        public static readonly IReadOnlyDictionary<SlotColor, string> CancelledSlotTextColors
            = MaterialTheme.SlotColorsList.ToDictionary(x => x.SlotColor, x => x.CancelledText);
        
        /// <summary>
        /// Display name per SlotColor, taken from the same list entries, so names and palette
        /// colors line up key for key.
        /// </summary>
        public static readonly IReadOnlyDictionary<SlotColor, string> SlotColorNames
            = MaterialTheme.SlotColorsList.ToDictionary(x => x.SlotColor, x => x.Name);

        /// <summary>
        /// Glyph per FileType, twelve entries. Unknow, used as it stands, maps to the same generic
        /// file glyph as SlotIcon.Filetext and the NewFile notification. A FileType not listed
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<FileType, AwesomeCharV5> FileIcons = new Dictionary<FileType, AwesomeCharV5>
        {
            [FileType.Unknow] = AwesomeCharV5.FileV6Regular,
            [FileType.Archive] = AwesomeCharV5.FileZipper,
            [FileType.Audio] = AwesomeCharV5.FileHeadphone,
            [FileType.Calendar] = AwesomeCharV5.Calendar,
            [FileType.Code] = AwesomeCharV5.FileCode,
            [FileType.Excel] = AwesomeCharV5.FileExcel,
            [FileType.Image] = AwesomeCharV5.FileImage,
            [FileType.PowerPoint] = AwesomeCharV5.FilePowerpoint,
            [FileType.Pdf] = AwesomeCharV5.FilePdf,
            [FileType.Text] = AwesomeCharV5.FileLines,
            [FileType.Video] = AwesomeCharV5.FileVideo,
            [FileType.Word] = AwesomeCharV5.FileWord,
        };


        /// <summary>
        /// Glyph per SlotIcon, 24 entries. Several enum names differ from their glyph names (Times
        /// to Xmark, Refresh to RotateRight, Ambulance to TruckMedical, HSquare to FileMedical), so
        /// search by the SlotIcon value, not the glyph, when changing one.
        /// </summary>
        public static readonly Dictionary<SlotIcon, AwesomeCharV5> SlotIcons = new Dictionary<SlotIcon, AwesomeCharV5>
        {
            [SlotIcon.Check] = AwesomeCharV5.Check,
            [SlotIcon.Times] = AwesomeCharV5.Xmark,
            [SlotIcon.Flag] = AwesomeCharV5.Flag,
            [SlotIcon.Bell] = AwesomeCharV5.Bell,
            [SlotIcon.Phone] = AwesomeCharV5.Phone,
            [SlotIcon.Exclamation] = AwesomeCharV5.Exclamation,
            [SlotIcon.Filetext] = AwesomeCharV5.FileV6Regular,
            [SlotIcon.Book] = AwesomeCharV5.Book,
            [SlotIcon.Calendar] = AwesomeCharV5.Calendar,
            [SlotIcon.AddressCard] = AwesomeCharV5.AddressCard,
            [SlotIcon.CreditCard] = AwesomeCharV5.CreditCard,
            [SlotIcon.Play] = AwesomeCharV5.CirclePlay,
            [SlotIcon.Stop] = AwesomeCharV5.CircleStop,
            [SlotIcon.Refresh] = AwesomeCharV5.RotateRight,
            [SlotIcon.Female] = AwesomeCharV5.PersonDress,
            [SlotIcon.Male] = AwesomeCharV5.Person,
            [SlotIcon.Heart] = AwesomeCharV5.Heart,
            [SlotIcon.Ambulance] = AwesomeCharV5.TruckMedical,
            [SlotIcon.HSquare] = AwesomeCharV5.FileMedical,
            [SlotIcon.Deafness] = AwesomeCharV5.Deaf,
            [SlotIcon.Blind] = AwesomeCharV5.Blind,
            [SlotIcon.Wheelchair] = AwesomeCharV5.Wheelchair,
            [SlotIcon.Euro] = AwesomeCharV5.EuroSign,
            [SlotIcon.Birthday] = AwesomeCharV5.BirthdayCake,

        };



    }
}
