/*
 * Keeps per-user settings as JSON in a file whose name embeds the username, and exposes them
 * through the static Current instance. Initialize keeps Current when the same user is already
 * loaded. Otherwise it loads that user's file, or builds defaults with the private constructor,
 * which sizes agenda day counts by device idiom and turns on office sync under WPF. Logout clears
 * Current so the next Initialize reloads from disk. The SMS getters choose between built-in French
 * templates and the user's custom texts according to boolean flags.
 */
using System;
using System.Collections.Generic;
using Mobile.Core.Interfaces;
using Mobile.Core.Helpers;
using Newtonsoft.Json;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Agenda;
using Xamarin.Forms;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using LannoTix.Models.Bridge;
using LannoTix.Models.Sync;

namespace LannoTix.Models.Local
{
    public class UserSettings
    {
        /// <summary>
        /// The username replaces {0}, so the user user1 is stored in userSettings-v5-user1.dat.
        /// </summary>
        private const string Filename = "userSettings-v5-{0}.dat";

        public const int CurrentDatabaseVersion = 1;

        /// <summary>
        /// These defaults give an agenda window from hour 7 to hour 21.
        /// </summary>
        [JsonProperty(PropertyName = "ash")]
        public int AgendaStartHour { get; set; } = 7;

        [JsonProperty(PropertyName = "aeh")]
        public int AgendaEndHour { get; set; } = 21;

        [JsonProperty(PropertyName = "as")]
        public int AgendaStep { get; set; } = 2;

        [JsonProperty(PropertyName = "alh")]
        public int AgendaLineHeight { get; set; } = 40;

        /// <summary>
        /// int.MaxValue has all 31 non-sign bits set.
        /// </summary>
        [JsonProperty(PropertyName = "pnt")]
        public int PushNotificationType { get; set; } = int.MaxValue;

        [JsonProperty(PropertyName = "st")]
        public MobileSmsTrigger MobileSmsTrigger { get; set; } = MobileSmsTrigger.LaunchTheDayBeforeFrom8 ;

        [JsonProperty(PropertyName = "dbs2")]
        public int DelayBetweenSms { get; set; } = 6;

        /// <summary>
        /// The %%d and %%r markers in these default texts are kept as literal text. Nothing in this
        /// class substitutes them.
        /// </summary>
        [JsonProperty(PropertyName = "lmsbd")]
        public string LastMessageSmsByDay { get; set; } = "Bonjour, c'est votre kiné. J'aurai 10 minutes de retard pour votre séance. Merci de votre compréhension.";

        [JsonProperty(PropertyName = "lmss")]
        public string LastMessageSmsSummary { get; set; } = "Bonjour, voici le récapitulatif de vos rendez-vous. %%r À bientôt";

        /// <summary>
        /// This default equals the built-in text that GetReminderSmsText returns when no custom
        /// reminder is active, so both read the same until the user edits this one.
        /// </summary>
        [JsonProperty(PropertyName = "csr")]
        public string CustomSmsReminderText { get; set; } = "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Bonne journée!";
        [JsonProperty(PropertyName = "csbr")]
        public string CustomSmsBillReminderText { get; set; } = "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Pensez à votre carte vitale. Bonne journée!";
        [JsonProperty(PropertyName = "csp")]
        public string CustomSmsSuggestionText { get; set; } = "Bonjour, c'est votre kiné. Je vous propose un rendez-vous le %%d. Bonne journée!";

        [JsonProperty(PropertyName = "s")]
        public string DefaultSmsText { get; set; } = "Bonjour, c'est votre kiné. ";

        [JsonProperty(PropertyName = "sbl")]
        public int SmsBulkLength { get; set; } = 10;

        /// <summary>
        /// Newtonsoft deserialization uses this public constructor. Agenda day counts stay 0 and
        /// Username stays null unless the file supplies them.
        /// </summary>
        public UserSettings()
        { }

        /// <summary>
        /// Used only for users without a stored file, so idiom-based and platform-based defaults
        /// apply only on first creation.
        /// </summary>
        private UserSettings(string username)
            : this()
        {
            // Phones get 1 day in portrait and 5 in landscape, and every other idiom gets 5 in
            // both orientations.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    AgendaDayCountPortrait = 1;
                    AgendaDayCountLandscape = 5;
                    break;

                default:
                    AgendaDayCountPortrait = 5;
                    AgendaDayCountLandscape = 5;
                    break;
            }

            // When running under WPF, office sync is turned on and patient sync starts from the
            // creation time.
            if(Device.RuntimePlatform == "WPF")
            {
                SyncOffice = true;
                PatientSyncStartDate = DateTime.Now;
            }

            Username = username;
        }

        [JsonProperty(PropertyName = "haa")]
        public bool HideAvailableAppointments { get; set; } = false;
        [JsonProperty(PropertyName = "hc")]
        public bool HideCancelledAppointments { get; set; } = false;
        [JsonProperty(PropertyName = "hpn")]
        public bool HidePhysicianNotifications { get; set; } = false;
        [JsonProperty(PropertyName = "adcp")]
        public int AgendaDayCountPortrait { get; set; }
        [JsonProperty(PropertyName = "adcl")]
        public int AgendaDayCountLandscape { get; set; }
        [JsonProperty(PropertyName = "it")]
        public string IdentityToken { get; set; }
        [JsonProperty(PropertyName = "u")]
        public string Username { get; set; }
        [JsonProperty(PropertyName = "anbs")]
        public AppointmentStatus AgendaNavigationBarStats { get; set; } = 0;
        [JsonProperty(PropertyName = "d")]
        public int DatabaseVersion { get; set; }
        [JsonProperty(PropertyName = "hcav3")]
        public bool HasConfiguredApplication { get; set; } = false;
        [JsonProperty(PropertyName = "hssw")]
        public bool HasSeenSmsWarning { get; set; } = false;
        [JsonProperty(PropertyName = "sc")]
        public bool SynchronizeContacts { get; set; } = false;
        [JsonProperty(PropertyName = "sa")]
        public bool SynchronizeAppointments { get; set; } = false;
        [JsonProperty(PropertyName = "p")]
        public PhysicianParameters PhysicianParameters { get; set; } = null;
        [JsonProperty(PropertyName = "hds")]
        public bool HideDocumentSlider { get; set; } = false;
        [JsonProperty(PropertyName = "ldsv")]
        public DateTime LastDocumentSliderView { get; set; } = DateTime.MinValue;
        [JsonProperty(PropertyName = "ac")]
        public AgendaColor AgendaColor { get; set; }
        [JsonProperty(PropertyName = "spt")]
        public bool ShouldPushToken { get; set; }
        [JsonProperty(PropertyName = "v")]
        public Version LastPushedVersion { get; set; }
        [JsonProperty(PropertyName = "isph")]
        public bool IsStatsPanelHidden { get; set; } = false;
        [JsonProperty(PropertyName = "so")]
        public bool SyncOffice { get; set; } = false;
        [JsonProperty(PropertyName = "sp")]
        public string SelectedPhysician { get; set; } = null;
        [JsonProperty(PropertyName = "lv")]
        public string LastLoggedVersion { get; set; }
        [JsonProperty(PropertyName = "lvd")]
        public DateTime LastLoggedVersionDate { get; set; }
        [JsonProperty(PropertyName = "ide")]
        public bool IsDevelopper { get; set; } = false;
        [JsonProperty(PropertyName = "hasw")]
        public bool HasViewedSmsWarningView { get; set; } = false;
        [JsonProperty(PropertyName = "lsr")]
        public DateTime LastSmsReminder { get; set; } = DateTime.MinValue;
        [JsonProperty(PropertyName = "lsrc")]
        public int LastSmsReminderCount { get; set; } = 0;
        [JsonProperty(PropertyName = "ssd")]
        public bool IsAutoSmsReminderActivated { get; set; } = false;
        [JsonProperty(PropertyName = "ssfnc")]
        public bool SmsIncludeToBeConfirmed { get; set; } = false;
        [JsonProperty(PropertyName = "ssrn")]
        public bool ShowSmsReminderNotification { get; set; } = false;
        [JsonProperty(PropertyName = "msira")]
        public bool ManualSmsIncludeRemindedAppointment { get; set; } = false;
        [JsonProperty(PropertyName = "msinca")]
        public bool ManualSmsIncludeToBeConfirmed { get; set; } = false;
        [JsonProperty(PropertyName = "mmst")]
        public MobileSmsTrigger ManualMobileSmsTrigger { get; set; }
        [JsonProperty(PropertyName = "meh")]
        public bool ManualExcludeHome { get; set; } = false;
        [JsonProperty(PropertyName = "sor")]
        public bool SendOfficeReminder { get; set; } = false;
        [JsonProperty(PropertyName = "seh")]
        public bool SmsExcludeHome { get; set; } = false;
        [JsonProperty(PropertyName = "msor")]
        public bool ManualSendOfficeReminder { get; set; } = false;
        [JsonProperty(PropertyName = "ssim")]
        public int SelectedSim { get; set; }
        [JsonProperty(PropertyName = "hpnp")]
        public bool HasPopNotificationsParameters { get; set; } = false;
        [JsonProperty(PropertyName = "hrnoi")]
        public bool HasRequestNotificationsOnIos { get; set; } = false;
        [JsonProperty(PropertyName = "smsts")]
        public List<SmsBulkLog> SmsTracesToSend { get; set; }

        [JsonProperty(PropertyName = "op")]
        public OfficePhysicians OfficePhysicians { get; set; }

        [JsonProperty(PropertyName = "oas")]
        public List<PhysicianSMSColorDTO> AllSharedPhysicians { get; set; }

        [JsonProperty(PropertyName = "sm")]
        public List<SmsSimMapping> SmsSimMapping { get; set; } = null;

        [JsonProperty(PropertyName = "tut")]
        public Node<DocumentationTitleApi> Videos { get; set; } = null;

        [JsonProperty(PropertyName = "lmsr")]
        public string LastMessageSmsReminder { get; set; }

        [JsonProperty(PropertyName = "asc")]
        public AppointmentSummaryCriteria AppointmentSummaryCriteria { get; set; }

        [JsonProperty(PropertyName = "asp")]
        public string AppointmentSummaryPhysician { get; set; } = null;

        [JsonProperty(PropertyName = "hsnsv")]
        public bool HasSeenNewSmsView { get; set; } = false;

        [JsonProperty(PropertyName = "icsr")]
        public bool IsCustomSmsReminderText { get; set; } = false;
        [JsonProperty(PropertyName = "icsp")]
        public bool IsCustomSmsSuggestionText { get; set; } = false;
        [JsonProperty(PropertyName = "icsbrp")]
        public bool IsCustomSmsBillReminderProposalText { get; set; } = false;

        [JsonProperty(PropertyName = "ssb")]
        public bool SplitSmsBulk { get; set; } = false;

        [JsonProperty(PropertyName = "anhs")]
        public bool AgendaNavigationBarHasScroll { get; set; } = false;

        [JsonProperty(PropertyName = "hapmb")]
        public bool HasAnimatedPatientMenuButton { get; set; } = false;

        [JsonProperty(PropertyName = "mds")]
        public FileSort MyDocumentsSort { get; set; }
        [JsonProperty(PropertyName = "pds")]
        public FileSort PatientsDocumentsSort { get; set; }


        [JsonProperty(PropertyName = "sap")]
        public DateTime? LastAppointmentSync { get; set; } = null;

        [JsonProperty(PropertyName = "pbs")]
        public PhoneBookSynchronization PhoneBookSynchronized { get; set; }

        [JsonProperty(PropertyName = "pbipwop")]
        public bool PhoneBookIncludePatientsWithoutPhones { get; set; } = false;

        [JsonProperty(PropertyName = "vas")]
        public bool VegaAutoSync { get; set; } = false;
        [JsonProperty(PropertyName = "vpssd")]
        public DateTime? PatientSyncStartDate { get; set; } = null;
        [JsonProperty(PropertyName = "vassd")]
        public DateTime? AppointmentsSyncStartDate { get; set; } = null;

        [JsonProperty(PropertyName = "vpayssd")]
        public DateTime? PaymentsSyncStartDate { get; set; } = null;
        [JsonProperty(PropertyName = "vlas")]
        public DateTime? VegaLastAppointmentSync { get; set; } = null;
        [JsonProperty(PropertyName = "slps")]
        public DateTime? VegaLastPatientSync { get; set; } = null;
        [JsonProperty(PropertyName = "vpm")]
        public List<PhysicianMapping> VegaPhysicianMapping { get; set; } = null;
        [JsonProperty(PropertyName = "pdf")]
        public PatientDebtsFilter PatientDebtsFilter { get; set; } = null;

        [JsonProperty(PropertyName = "vc")]
        public DbConnectionInfo VegaDbConnectionInfo { get; set; }

        /// <summary>
        /// Replaced by Initialize and cleared by Logout. It is null before the first Initialize and
        /// after Logout.
        /// </summary>
        public static UserSettings Current { get; private set; }

        /// <summary>
        /// Reloads only when no user is loaded or the username differs; string == compares
        /// ordinally and is case-sensitive. It returns false only when no file exists, and then
        /// Current holds fresh defaults. An empty file or JSON that deserializes to null also
        /// yields defaults. Unlike GlobalSettings, a parse exception is not caught and propagates
        /// to the caller.
        /// </summary>
        public static bool Initialize(string username)
        {
            bool isCurrent = Current != null && Current.Username == username;
            if (!isCurrent)
            {
                var fileService = MobileUnity.Resolve<IFileService>();
                string fileToOpen = string.Format(Filename, username);
                if (!fileService.FileExists(fileToOpen))
                {
                    Current = new UserSettings(username);
                    return false;
                }
                string fileContent = fileService.ReadFileContent(fileToOpen);
                // A deserialized object keeps whatever Username the file stored. The username
                // argument is used only to find the file and to build defaults.
                Current = !string.IsNullOrEmpty(fileContent) ? (JsonConvert.DeserializeObject<UserSettings>(fileContent) ?? new UserSettings(username)) : new UserSettings(username);
            }
            return true;
        } 

        public static void Logout()
        {
            Current = null;
        }

        /// <summary>
        /// The file name comes from this instance's Username, but the content is Current. The two
        /// match only when Save is called on Current.
        /// </summary>
        public void Save()
        {
            var fileService = MobileUnity.Resolve<IFileService>();
            string fileToSave = string.Format(Filename, Username);
            string contentToSave = JsonConvert.SerializeObject(Current);
            fileService.WriteOrCreate(fileToSave, contentToSave);
        }

        /// <summary>
        /// The bill-reminder text is used only when an appointment is passed, it is flagged
        /// BillReminder, and the custom bill flag is on. Otherwise the custom reminder text is
        /// returned if its flag is set, else the built-in reminder. For example, with no
        /// appointment and IsCustomSmsReminderText false, the fixed French reminder is returned.
        /// </summary>
        public string GetReminderSmsText(Appointment appointment = null)
        {
            if (appointment != null && appointment.BillReminder && IsCustomSmsBillReminderProposalText)
            {
                return CustomSmsBillReminderText;
            }

            if (!IsCustomSmsReminderText)
            {
                return "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Bonne journée!";
            }
            return CustomSmsReminderText;
        }
        /// <summary>
        /// Returns the built-in suggestion template unless the custom suggestion flag is set.
        /// </summary>
        public string GetSuggestionSmsText()
        {
            if (!IsCustomSmsSuggestionText)
            {
                return "Bonjour, c'est votre kiné. Je vous propose un rendez-vous le %%d. Bonne journée!";
            }
            return CustomSmsSuggestionText;
        }

        /// <summary>
        /// Prefers the loaded user's Username and falls back to GlobalSettings' last username. Any
        /// exception is swallowed.
        /// </summary>
        public static string GetUserName()
        {
            string username = "Not logged";
            try
            {
                username = Current?.Username ?? GlobalSettings.Current?.LastUsername;
            }
            catch (Exception) { }
            return username;
        }
    }
}
