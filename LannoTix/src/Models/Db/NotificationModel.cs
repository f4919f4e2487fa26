/*
 * Notification stored in SQLite by Id and exchanged as JSON under short keys. It refers to a
 * physician, a patient and an appointment by id only. The Patient, Appointment and PhysicianName
 * properties are neither stored nor serialized, so they stay empty after loading until other code
 * sets them.
 */
using LannoTix.Interfaces.ViewModels;
using LannoTix.Models.Api;
using Newtonsoft.Json;
using SQLite;
using System;

namespace LannoTix.Models.Db
{
    public class NotificationModel : ModelBaseApi, IHavePhysicianName
    {
        [JsonProperty(PropertyName = "i")]
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "paid")]
        public int? PatientId { get; set; }
        [JsonIgnore]
        [Ignore]
        public virtual Patient Patient { get; set; }
        /// <summary>
        /// Nullable because a notification need not concern an appointment.
        /// </summary>
        [JsonProperty(PropertyName = "aid")]
        public int? AppointmentId { get; set; }
        [JsonProperty(PropertyName = "m")]
        public string Message { get; set; }
        [JsonProperty(PropertyName = "t")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string Description { get; set; }
        [JsonProperty(PropertyName = "r")]
        public bool IsRead { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime CreationDate { get; set; }
        [JsonProperty(PropertyName = "a")]
        public DateTime? AppointmentDate { get; set; }
        /// <summary>
        /// Together with AppointmentDate this holds the appointment's date before and after a
        /// change.
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public DateTime? AppointmentPreviousDate { get; set; }
        [JsonIgnore]
        [Ignore]
        public Appointment Appointment { get; set; }
        /// <summary>
        /// Returns the instance itself; [Ignore] and [JsonIgnore] keep this self-reference out of
        /// storage and out of the JSON.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public NotificationModel ThisNotificationModel => this;
        [JsonProperty(PropertyName = "rd")]
        public DateTime? ReadingDate { get; set; }
        [JsonProperty(PropertyName = "nt")]
        public NotificationType NotificationType { get; set; }
        [JsonProperty(PropertyName = "au")]
        public NotificationAuthor NotificationAuthor { get; set; }
        /// <summary>
        /// Required by IHavePhysicianName; only PhysicianId is persisted, so the name has to be
        /// resolved separately.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string PhysicianName { get; set; }
    }
}
