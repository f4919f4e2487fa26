using LannoTix.Interfaces;
using Mobile.Core.Models.Enums;
using SQLite;

namespace LannoTix.Models.Db
{
    ///<summary>
    ///Class that represents an uploaded file
    ///</summary>
    public class UploadFile : IUploadFile
    {
        /// <summary>
        /// PK on database
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Title for this file
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Note displayed for secretary/doctor
        /// </summary>
        public string PatientNote { get; set; }

        /// <summary>
        /// Note displayed for patient
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// Target patient
        /// </summary>
        public int? PatientId { get; set; }

        /// <summary>
        /// Does this file has to be visible by patient
        /// </summary>
        public bool IsVisibleForPatient { get; set; }

        /// <summary>
        /// Path local on device
        /// </summary>
        public string LocalPath { get; set; }

        /// <summary>
        /// File name
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Status of the upload
        /// </summary>
        public UploadStatus UploadStatus { get; set; }

        /// <summary>
        /// Message about server eventually
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Pk of uploaded file on server side
        /// </summary>
        public int RemoteId { get; set; }

        /// <summary>
        /// Size in octet to upload
        /// </summary>
        public long LocalSize { get; set; }

    }
}
