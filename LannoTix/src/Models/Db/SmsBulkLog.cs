/*
 * Holds one scheduler bulk's counts, message, error flag and target for local storage and JSON
 * exchange. JSON uses the short keys a to l and leaves out the local Id. SmsLogItem copies this
 * record's Id, Message and IsForOffice into each per-SMS row.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Models.Db
{
    ///<summary>
    ///Represents a log of one bulk sent due to one execution of the scheduler process
    ///</summary>
    public class SmsBulkLog
    {
        /// <summary>
        /// SQLite assigns this on insert. Until then it is 0, the same value SmsLogItem stores as
        /// SmsTraceId when it gets no bulk log.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "a")]
        public DateTime Date { get; set; }

        [JsonProperty(PropertyName = "b")]
        public int SmsSent { get; set; }

        [JsonProperty(PropertyName = "c")]
        public int AppointmentCount { get; set; }

        [JsonProperty(PropertyName = "d")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "e")]
        public bool HasError { get; set; }

        [JsonProperty(PropertyName = "f")]
        public bool IsForOffice { get; set; }

        [JsonProperty(PropertyName = "g")]
        public SmsType Type { get; set; }

        [JsonProperty(PropertyName = "h")]
        public bool IsManual { get; set; }

        [JsonProperty(PropertyName = "i")]
        public DateTime CalendarDate { get; set; }

        [JsonProperty(PropertyName = "j")]
        public string PhysicianName { get; set; }

        [JsonProperty(PropertyName = "k")]
        public string PhysicianId { get; set; }

        [JsonProperty(PropertyName = "l")]
        public string Text { get; set; }
    }
}
