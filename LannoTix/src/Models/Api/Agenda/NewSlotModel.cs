/*
 * Builds the JSON request body that creates a new agenda slot from the slot form view models. The
 * first constructor copies timing, blocking, notification and the selected motive and asset data.
 * The second constructor runs the first one and then adds patient, contact, recurrence and
 * messaging fields. Every property is serialized under a single-character key, so renaming a C#
 * property leaves the payload unchanged, while changing a JsonProperty name alters it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Extensions;
using LannoTix.Interfaces;
using LannoTix.Models.Db;
using LannoTix.Models.Dto;
using LannoTix.ViewModels;
using LannoTix.ViewModels.Agenda;
using Newtonsoft.Json;

namespace LannoTix.Models.Api.Agenda
{
    public class NewSlotModel : INotifyFreeSlot
    {
        public NewSlotModel(NewSlotViewModel model)
        {
            this.Duration = model.Duration;
            this.SlotDate = model.Date.ToUnspecified();
            // Hours are not padded and minutes are padded to two digits. A time of 9 hours 5
            // minutes becomes "9:05", and 14 hours 30 becomes "14:30".
            this.Hour = $"{model.Time.Hours}:{model.Time.Minutes:00}";
            this.IsAtHome = model.IsAtHome;
            this.IsBlocked = model.IsBlocked;
            this.NotifyAlert = model.NotifyAlert;
            this.NotifyQueue = model.NotifyQueue;
            this.NotifyOffice = model.NotifyOffice;
            this.QueueDelay = model.QueueDelay;
            this.AlertDelay = model.AlertDelay;
            // Only selected entries are kept, so IsSelected is true for every item sent. An empty
            // list means nothing was selected.
            this.Motives = model.Motives.Where(x => x.IsSelected)
                                        .Select(x => new MotiveSelectionApi { Id = x.Id, IsSelected = x.IsSelected })
                                        .ToList();
            this.Assets = model.Assets.Where(x => x.IsSelected)
                                      .Select(x => new AssetSelectionApi { Id = x.Id, IsSelected = x.IsSelected })
                                      .ToList();
        }

        /// <summary>
        /// The cast makes overload resolution pick the NewSlotViewModel constructor rather than
        /// this one. That way the shared fields are filled before the patient-specific ones.
        /// </summary>
        public NewSlotModel(NewSlotAddPatientViewModel model) : this((NewSlotViewModel)model)
        {
            this.LastName = model.LastName;
            this.FirstName = model.FirstName;
            this.Address = model.Address;
            this.Zipcode = model.Zipcode;
            this.City = model.City;
            // The mail is trimmed only when present; a null mail stays null instead of throwing.
            this.Email = model.Mail?.Trim();

            // With a null or empty phone, PhoneNumber stays null and PhoneType stays 0.
            if (!string.IsNullOrEmpty(model.Phone))
            {
                var phone = model.Phone.ToPhone();
                // Numbers that IsMobilePhone accepts are tagged Mobile and all others House.
                // PhoneType sends the same choice as its integer value.
                var phoneNumberType = phone.IsMobilePhone() ? PhoneNumberType.Mobile : PhoneNumberType.House;
                this.PhoneNumber = new PhoneNumber { Phone = phone, PhoneNumberType = phoneNumberType };
                this.PhoneType = (int)phoneNumberType;
            }

            this.IsNewPatient = model.IsNewPatient;
            // This is null when no existing patient is selected, and the nullable property then
            // serializes as null.
            this.Patient_Id = model.SelectedPatient?.Id;
            this.IsRecurring = model.IsRecurring;
            this.RecurrenceCount = model.RecurrenceCount;
            // Always false on this path. The first constructor also leaves it false, since that is
            // the bool default.
            this.DontCreateSlots = false;
            this.Description = model.Description;
            this.SendMail = model.SendMail;
            this.SendSms = model.SendSms;
            this.CanPatientConfirm = model.CanPatientConfirm;
            this.IsRdvConfirmed = model.IsRdvConfirmed;
            this.RecurrenceCheck = model.AppointmentCheckDtos;
            // Private appointments are sent as AddPrivate and all others as AddPatient. The first
            // constructor leaves NewSlotAction at its enum default.
            this.NewSlotAction = model.IsPrivate ? NewSlotAction.AddPrivate : NewSlotAction.AddPatient;
            this.Subject = model.Subject;
        }

        /// <summary>
        /// Holds only the converted date; the time of day travels separately as the Hour string.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public DateTime SlotDate { get; set; }

        [JsonProperty(PropertyName = "b")]
        public string Hour { get; set; }

        [JsonProperty(PropertyName = "c")]
        public int Duration { get; set; }

        [JsonProperty(PropertyName = "d")]
        public bool IsBlocked { get; set; }

        [JsonProperty(PropertyName = "e")]
        public bool IsAtHome { get; set; }

        [JsonProperty(PropertyName = "f")]
        public List<AssetSelectionApi> Assets { get; set; }

        [JsonProperty(PropertyName = "g")]
        public List<MotiveSelectionApi> Motives { get; set; }

        /// <summary>
        /// Only the patient constructor sets this. It stays null for slots built from the base view
        /// model, as do the name, contact and patient fields.
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public IList<AppointmentCheckDTO> RecurrenceCheck { get; set; }

        [JsonProperty(PropertyName = "i")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "j")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "k")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "l")]
        public PhoneNumber PhoneNumber { get; set; }

        [JsonProperty(PropertyName = "m")]
        public int PhoneType { get; set; }

        [JsonProperty(PropertyName = "n")]
        public bool IsNewPatient { get; set; }

        [JsonProperty(PropertyName = "o")]
        public int? Patient_Id { get; set; }

        [JsonProperty(PropertyName = "p")]
        public bool IsRecurring { get; set; }

        [JsonProperty(PropertyName = "q")]
        public int RecurrenceCount { get; set; }

        [JsonProperty(PropertyName = "r")]
        public bool DontCreateSlots { get; set; }

        [JsonProperty(PropertyName = "s")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "t")]
        public bool SendMail { get; set; }

        [JsonProperty(PropertyName = "u")]
        public bool SendSms { get; set; }

        [JsonProperty(PropertyName = "v")]
        public bool CanPatientConfirm { get; set; }

        [JsonProperty(PropertyName = "w")]
        public bool IsRdvConfirmed { get; set; }

        [JsonProperty(PropertyName = "x")]
        public NewSlotAction NewSlotAction { get; set; }

        [JsonProperty(PropertyName = "y")]
        public string Subject { get; set; }

        /// <summary>
        /// No constructor sets PhysicianId, so it stays null unless a caller assigns it before
        /// serializing.
        /// </summary>
        [JsonProperty(PropertyName = "z")]
        public string PhysicianId { get; set; }

        #region NotificationsSetting
        /// <summary>
        /// Keys continue with digits after the letters are used up. Keys 1 to 3 are the notify
        /// flags, 7 and 8 are the delays, and 4 to 6 are the address fields.
        /// </summary>
        [JsonProperty(PropertyName = "1")]
        public bool NotifyQueue { get; set; }

        [JsonProperty(PropertyName = "7")]
        public NotificationDelay QueueDelay { get; set; }

        [JsonProperty(PropertyName = "2")]
        public bool NotifyAlert { get; set; }

        [JsonProperty(PropertyName = "8")]
        public NotificationDelay AlertDelay { get; set; }

        [JsonProperty(PropertyName = "3")]
        public bool NotifyOffice { get; set; }

        [JsonProperty(PropertyName = "4")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "5")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "6")]
        public string Zipcode { get; set; }
        #endregion
    }

    /// <summary>
    /// Carries one selected asset by id. MotiveSelectionApi below uses the same a/b key layout.
    /// </summary>
    public class AssetSelectionApi
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "b")]
        public bool IsSelected { get; set; }
    }

    public class MotiveSelectionApi
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "b")]
        public bool IsSelected { get; set; }
    }
}
