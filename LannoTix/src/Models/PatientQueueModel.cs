/*
 * Groups, as plain settable properties with no behaviour, one patient and its Id together with
 * physician relations, motive strings, weekday filters, a creation date, an optional confirmation
 * date and three flags. The lists start null until they are assigned.
 */
using LannoTix.Models.Db;
using System;
using System.Collections.Generic;

namespace LannoTix.Models
{
    public class PatientQueueModel
    {
        public int PatientId { get; set; }
        public Patient Patient { get; set; }
        public List<PhysicianPatientRelation> Relations { get; set; }
        public List<string> Motives { get; set; }
        public List<WeekDayFilter> QueueFilters { get; set; }
        public DateTime MaxCreationDate { get; set; }
        public DateTime? MaxConfirmationDate { get; set; }
        public bool IsAtHome { get; set; }
        public bool IsUrgent { get; set; }
        public bool ShowPhysicians { get; set; }
    }
}
