/*
 * Records the result of checking one date against an existing Appointment that falls on it, and is
 * exchanged as JSON under single-letter names. The constructor takes the date and its display text
 * from the matching appointment. TryAddReason then reads that appointment's status and privacy to
 * set Reason and Message, and reports whether the match counts as a conflict.
 */
using System;
using LannoTix.Extensions;
using LannoTix.Interfaces;
using Newtonsoft.Json;

namespace LannoTix.Models.Dto
{
    public class AppointmentCheckDTO
    {
        public AppointmentCheckDTO()
        {
        }

        public AppointmentCheckDTO(Appointment match, int currentReccurenceCount, int id)
        {
            Date = match.StartDateTime;
            ReccurenceCount = currentReccurenceCount;
            // DateStr uses the pattern weekday name, day without leading zero, full month name, in
            // the culture given by CultureInfoExtension.DateTimeUpperCase.
            DateStr = match.StartDateTime.ToString("dddd d MMMM", Mobile.Core.Extensions.CultureInfoExtension.DateTimeUpperCase);
            Id = id;
        }

        /// <summary>
        /// Returns true only for ToBeConfirmed and Confirmed, after setting Reason and Message.
        /// Available, Cancelled and any other status return false and leave both fields as they
        /// were.
        /// </summary>
        public bool TryAddReason(Appointment match)
        {
            switch (match.Status)
            {
                case AppointmentStatus.ToBeConfirmed:
                    // For a private appointment, Subject never goes into the message; only a fixed
                    // text is used.
                    if (match.IsPrivate)
                        SetReason(CheckError.HasPrivateToBeConfirmed, "rendez-vous privé à confirmer");
                    else
                        SetReason(CheckError.HasAppointmentToBeConfirmed, "rendez-vous à confirmer avec " + match.Subject);
                    return true;

                case AppointmentStatus.Confirmed:
                    if (match.IsPrivate)
                        SetReason(CheckError.HasPrivate, "rendez-vous privé");
                    else
                        SetReason(CheckError.HasAppointment, "rendez-vous avec " + match.Subject);
                    return true;

                case AppointmentStatus.Available:
                case AppointmentStatus.Cancelled:
                default:
                    return false;
            }
        }

        private void SetReason(CheckError reason, string message)
        {
            Reason = reason;
            Message = message;
        }

        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int ReccurenceCount { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime Date { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string Message { get; set; }

        /// <summary>
        /// DontAdd, KeepAssets and ForceAdd are never set by this class; they travel only as plain
        /// flags in the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public bool DontAdd { get; set; }

        [JsonProperty(PropertyName = "f")]
        public bool KeepAssets { get; set; }

        [JsonProperty(PropertyName = "g")]
        public CheckError Reason { get; set; }

        [JsonProperty(PropertyName = "h")]
        public string DateStr { get; set; }

        [JsonProperty(PropertyName = "i")]
        public bool ForceAdd { get; set; }

        [JsonProperty(PropertyName = "j")]
        public string DateFormat { get; set; }

        /// <summary>
        /// Kept out of the JSON, so it is lost on any serialization round trip.
        /// </summary>
        [JsonIgnore]
        public bool IsWeekAssignation { get; set; }
    }
}
