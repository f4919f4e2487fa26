/*
 * File record stored in SQLite by Id and exchanged as JSON under short keys. It implements
 * IUploadFile. Local path, local size and the deletion fields are stored but left out of the JSON.
 */
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using SQLite;
using System;

namespace LannoTix.Models.Db
{
    public class PhysicianFile : ModelBaseApi, IUploadFile
    {
        /// <summary>
        /// Stamps CreationDate with the local time at construction.
        /// </summary>
        public PhysicianFile() { CreationDate = DateTime.Now; }
        /// <summary>
        /// Copies only the five IUploadFile fields; Id, file metadata and CreationDate keep their
        /// defaults, so CreationDate is DateTime.MinValue here.
        /// </summary>
        public PhysicianFile(IUploadFile other)
        {
            Title = other.Title;
            Note = other.Note;
            PatientId = other.PatientId;
            IsVisibleForPatient = other.IsVisibleForPatient;
            PatientNote = other.PatientNote;
        }
        [JsonProperty(PropertyName = "a")]
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public DateTime CreationDate { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string FileName { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string ContentType { get; set; }
        [JsonProperty(PropertyName = "e")]
        public long Size { get; set; }
        [JsonProperty(PropertyName = "f")]
        public FileType FileType { get; set; }
        /// <summary>
        /// Records whether the file came from the physician or the patient, as a
        /// NotificationAuthor.
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public NotificationAuthor From { get; set; }
        [JsonProperty(PropertyName = "g")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "h")]
        public string Note { get; set; }
        /// <summary>
        /// In this class "i" carries the visibility flag; the id uses "a".
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public bool IsVisibleForPatient { get; set; }
        [JsonIgnore]
        public bool IsRemotelyDeleted { get; set; }
        [JsonIgnore]
        public DateTime? DeletionDate { get; set; }
        [JsonProperty(PropertyName = "j")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "k")]
        public int? PatientId { get; set; }
        [JsonProperty(PropertyName = "l")]
        public int? AppointmentId { get; set; }
        [JsonProperty(PropertyName = "n")]
        public string PatientNote { get; set; }
        [JsonProperty(PropertyName = "o")]
        public DateTime? LastFileModification { get; set; }
        /// <summary>
        /// These describe the copy on this device and are never sent in the JSON.
        /// </summary>
        [JsonIgnore]
        public string LocalPath { get; set; }
        [JsonIgnore]
        public long LocalSize { get; set; }
    }
}
