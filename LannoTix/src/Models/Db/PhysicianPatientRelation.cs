using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Models.Db
{
    ///<summary>
    ///Class that represents a patient specific to a physician
    ///</summary>
    public class PhysicianPatientRelation : ModelBaseApi
    {
        /// <summary>
        /// Lazily cached key. Once computed, it keeps the original ids even if PatientId or
        /// PhysicianId change later.
        /// </summary>
        private string _toBeKey;

        /// <summary>
        /// Default Constructor. Populate StartDate by default based on device DateTime
        /// </summary>
        public PhysicianPatientRelation()
        {
            // Uses the injected date-time service rather than DateTime directly, so tests can
            // control the default. Only the date part is kept. The service must be registered
            // before any instance is created, including instances built during deserialization.
            StartDate = MobileUnity.Resolve<IDateTimeService>().Now.Date;
        }

        /// <summary>
        /// ToBe Key or real PK used for database CRUD
        /// </summary>
        [PrimaryKey]
        [JsonIgnore]
        public string ToBeKey
        {
            // Composite local key built from the two ids, for example patient 42 and physician
            // "abc" give "42-abc". It is computed on first read and then frozen, so read it only
            // after both ids are set. If PhysicianId is null, the key becomes "42-".
            get => _toBeKey ?? (_toBeKey = $"{PatientId}-{PhysicianId}");
            // Lets a stored key loaded from SQLite take the place of the derived one.
            set => _toBeKey = value;
        }

        /// <summary>
        /// PK on server side
        /// </summary>
        [JsonProperty(PropertyName = "ri")]
        public int Id { get; set; }

        /// <summary>
        /// Id of related physician
        /// </summary>
        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId { get; set; }

        /// <summary>
        /// Date à laquelle le premier Rdv est lié à cette relation
        /// c'est en partie sur cette date qu'est mesurée la durée depuis laquelle le physician n'a pas eu d'activité avec le patient
        /// </summary>
        [JsonProperty(PropertyName = "ar")]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// <see cref="Physician"/>
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public virtual Physician Physician { get; set; }

        /// <summary>
        /// Id of related patient
        /// </summary>
        [JsonProperty(PropertyName = "paid")]
        public int PatientId { get; set; }

        /// <summary>
        /// <see cref="Patient"/>
        /// </summary>
        [JsonProperty(PropertyName = "pa")]
        [Ignore]
        public virtual Patient Patient { get; set; }

        /// <summary>
        /// Is this patient on physician QueueList
        /// </summary>
        [JsonProperty(PropertyName = "iq")]
        public bool IsOnQueue { get; set; }

        /// <summary>
        /// Date d'entrée dans QueueList
        /// </summary>
        [JsonProperty(PropertyName = "qd")]
        public DateTime? QueueDate { get; set; }

        /// <summary>
        /// Does we have to quickly inform this one of an open door
        /// </summary>
        [JsonProperty(PropertyName = "iqh")]
        public bool IsFirstQueue { get; set; }

        /// <summary>
        /// Have this patient`s account in this web space been blocked
        /// </summary>
        [JsonProperty(PropertyName = "ipb")]
        public bool IsPatientBlocked { get; set; }

        /// <summary>
        /// Does we have to confirm online appointment with this patient
        /// </summary>
        [JsonProperty(PropertyName = "iac")]
        public bool IsRdvAutomaticallyConfirmed { get; set; }

        /// <summary>
        /// Used only for physician billing reminder
        /// </summary>
        [JsonProperty(PropertyName = "bp")]
        public bool BillReminder { get; set; }

        /// <summary>
        /// Motive of this patient
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public string Motive { get; set; }

        /// <summary>
        /// Why does this patient come to see this doctor
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public string Goal { get; set; }

        /// <summary>
        /// Max online appointment booked by week for this combination of physician-patient
        /// </summary>
        [JsonProperty(PropertyName = "amw")]
        public int AppointmentMaxInAWeek { get; set; }

        /// <summary>
        /// Max online appointments to take for this combination
        /// </summary>
        [JsonProperty(PropertyName = "amt")]
        public int AppointmentMaxToTake { get; set; }

        /// <summary>
        /// Has this relation been archive by patient
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public bool IsArchived { get; set; }

        /// <summary>
        /// Date at which relation has been created. Used to detect time range for new patients only
        /// </summary>
        [JsonProperty(PropertyName = "rcd")]
        public DateTime RelationshipCreationDate { get; private set; }

        /// <summary>
        /// Très utilité de cette relation si la date est trop lointaine entre dernier activité et aujourd'hui
        /// </summary>
        [JsonProperty(PropertyName = "la")]
        public DateTime LastActivity { get; set; }

        /// <summary>
        /// Send sms to this patient or not
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public bool SendSms { get; set; }

        /// <summary>
        /// Quand ajout d'un patient, le physician peut demander à ne voir que certains creneaux
        /// </summary>
        [JsonProperty(PropertyName = "fs")]
        public bool FilterSlots { get; set; }

        /// <summary>
        /// Heure de début des RDV que je veux voir pour cette relation
        /// </summary>
        [JsonProperty(PropertyName = "sh")]
        public int StartHour { get; set; }

        /// <summary>
        /// Minutes de début des RDV que je veux voir pour cette relation
        /// </summary>
        [JsonProperty(PropertyName = "sa")]
        public int StartMinute { get; set; }

        /// <summary>
        /// Heure de fin des RDV que je veux voir pour cette relation
        /// </summary>
        [JsonProperty(PropertyName = "eh")]
        public int EndHour { get; set; }

        /// <summary>
        /// Minutes de fin des RDV que je veux voir pour cette relation
        /// </summary>
        [JsonProperty(PropertyName = "em")]
        public int EndMinute { get; set; }

        /// <summary>
        /// Local Id linked to this Patient
        /// </summary>
        [JsonProperty(PropertyName = "li")]
        public int LocalId { get; set; }

        /// <summary>
        /// Local Reference of this patient in the secretar soft
        /// </summary>
        [JsonProperty(PropertyName = "lrf")]
        public string LocalRef { get; set; }

        /// <summary>
        /// Last modification done for this patient in the secretar soft
        /// </summary>
        [JsonProperty(PropertyName = "llmd")]
        public DateTime? LocalModificationDateTime { get; set; }

        /// <summary>
        /// Client peut forcer le médecin à être actif pour lui pour pas trop d'info
        /// </summary>
        [JsonProperty(PropertyName = "fad")]
        public DateTime? ForceActiveDate { get; set; }

        /// <summary>
        /// Contient la liste des jours de la semaine
        /// dans lesquelles le patient a définit la plage horaire de disponibilité
        /// cela peut être un ou plusieurs jours
        /// </summary>
        [JsonProperty(PropertyName = "qf")]
        [Ignore]
        public List<WeekDayFilter> QueueFilters { get; set; }

        /// <summary>
        /// Why this patient has requested to be in queue
        /// </summary>
        [JsonProperty(PropertyName = "qm")]
        public string QueueMotive { get; set; }

        /// <summary>
        /// Is Some months, long period to wait
        /// </summary>
        [JsonProperty(PropertyName = "qwtc")]
        public string QueueWhenToCall { get; set; }

        /// <summary>
        /// Last date attenance confirmed by Ws
        /// (to detect delay to send Notifications)
        /// </summary>
        [JsonProperty(PropertyName = "lqc")]
        public DateTime? LastQueueConfirmation { get; set; }

        /// <summary>
        /// Does this queue is Home visit
        /// </summary>
        [JsonProperty(PropertyName = "iah")]
        public bool IsAtHome { get; set; }

        /// <summary>
        /// Does queue is urgent
        /// </summary>
        [JsonProperty(PropertyName = "qiu")]
        public bool IsUrgent { get; set; }

        /// <summary>
        /// Is Alert user
        /// </summary>
        [JsonProperty(PropertyName = "ioa")]
        public bool IsOnAlert { get; set; }

        /// <summary>
        /// Used to store Icons accordingly
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public int Icons { get; set; }

        /// <summary>
        /// Fills the display-only physician fields from an office list. A null list or one with no
        /// matching Id leaves the existing values unchanged.
        /// </summary>
        public void SetPhysicianInfo(List<OfficePhysician> physicians)
        {
            // Takes the first match by id; any duplicates after it are ignored.
            var info = physicians?.FirstOrDefault(x => x.Id == PhysicianId);
            if (info == null)
                return;
            // Name is built as last name, then first name, separated by a space.
            PhysicianName = info.LastName + " " + info.FirstName;
            PhysicianColor = info.PhysicianColor;
        }

        /// <summary>
        /// The name of the phsycian associated to this patient
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string PhysicianName { get; set; }
        /// <summary>
        /// The color of the phsycian associated to this patient
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public SlotColor PhysicianColor { get; set; }

        /// <summary>
        /// Display text for the relation's slot filter, with minutes padded to two digits: 8, 0,
        /// 12, 30 gives "Commençant entre 8:00 et 12:30". It is shown whether or not FilterSlots is
        /// set.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string FilterString => $"Commençant entre {StartHour}:{StartMinute:00} et {EndHour}:{EndMinute:00}";
    }
}
