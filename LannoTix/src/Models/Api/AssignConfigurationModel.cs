/*
 * Gathers into one JSON-serializable object the options for assigning an agenda configuration over
 * a date range. These are the chosen configuration id, the start and end dates, the duplication
 * and deletion switches, the holiday checks and the queue, alert and office notification settings.
 * The second constructor copies these options from an AssignWeekViewModel. Neither constructor
 * sets PhysicianId or AssignPeriod, so both keep their defaults until assigned.
 */
using System;
using System.Collections.Generic;
using LannoTix.Interfaces;
using LannoTix.Models.Dto;
using LannoTix.ViewModels.Agenda;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class AssignConfigurationModel : INotifyFreeSlot
    {
        public AssignConfigurationModel()
        {
        }

        public AssignConfigurationModel(AssignWeekViewModel model)
        {
            // When no week is selected, the null-conditional chain yields null and ?? falls back
            // to 0, so the id is 0 whenever nothing is selected.
            SelectedAgendaConfig = model.SelectedWeek?.Key.Id ?? 0;
            StartDate = model.Start;
            EndDate = model.End;
            DontDuplicate = model.DontDuplicate;
            DeletePreviousSlots = model.DeletePreviousSlots;
            // RecurrenceCheck takes the view model's BankHolidays list, so the holiday checks are
            // sent under the key "f".
            RecurrenceCheck = model.BankHolidays;
            NotifyAlert = model.NotifyAlert;
            NotifyQueue = model.NotifyQueue;
            NotifyOffice = model.NotifyOffice;
            QueueDelay = model.QueueDelay;
            AlertDelay = model.AlertDelay;
        }
        
        [JsonProperty(PropertyName = "a")]
        public int SelectedAgendaConfig { get; set; }

        [JsonProperty(PropertyName = "b")]
        public DateTime StartDate { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime EndDate { get; set; }

        [JsonProperty(PropertyName = "d")]
        public bool DontDuplicate { get; set; }

        /// <summary>
        /// The keys skip "e" and do not follow declaration order. Each key is fixed by its
        /// attribute, so reordering or renaming properties leaves the wire format unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public IList<AppointmentCheckDTO> RecurrenceCheck { get; set; }
        [JsonProperty(PropertyName = "g")]
        public bool DeletePreviousSlots { get; set; }
        [JsonProperty(PropertyName = "h")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "i")]
        public bool NotifyQueue { get; set; }
        [JsonProperty(PropertyName = "l")]
        public NotificationDelay QueueDelay { get; set; }
        [JsonProperty(PropertyName = "j")]
        public bool NotifyAlert { get; set; }
        [JsonProperty(PropertyName = "m")]
        public NotificationDelay AlertDelay { get; set; }
        [JsonProperty(PropertyName = "k")]
        public bool NotifyOffice { get; set; }
        [JsonProperty(PropertyName = "n")]
        public AssignPeriod AssignPeriod { get; set; }
    }
}
