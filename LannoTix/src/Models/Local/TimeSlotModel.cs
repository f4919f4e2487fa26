/*
 * Models appointments laid out on one agenda day. TimeSlotWrapperModel holds a date and its slot
 * list. Each TimeSlotModel wraps an appointment in a TimeAppointment, records its duration and
 * column, and places itself in the first existing column it does not overlap. TimeAppointment
 * reads most values through from the wrapped appointment and flattens assets and motives into slot
 * objects. Both classes offer short JSON keys and a compact positional array through ToArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Models.Agenda;
using Newtonsoft.Json;

namespace LannoTix.Models.Local
{
    public class TimeSlotWrapperModel
    {
        public TimeSlotWrapperModel(DateTime date)
        {
            Date = date;
            TimeSlotModels = new List<TimeSlotModel>();
        }

        public DateTime Date { get; private set; }

        public List<TimeSlotModel> TimeSlotModels { get; private set; }
    }

    public class TimeSlotModel
    {
        /// <summary>
        /// Duration and DurationInSlot are fixed here. Index, column, asset id and start offset are
        /// assigned afterwards through their setters.
        /// </summary>
        public TimeSlotModel(Appointment appointment, int duration, double durationInSlot)
        {
            Appointment = new TimeAppointment(appointment);
            Duration = duration;
            DurationInSlot = durationInSlot;
        }

        [JsonProperty(PropertyName = "i")]
        public int Index { get; set; }

        [JsonProperty(PropertyName = "a")]
        public TimeAppointment Appointment { get; }

        [JsonProperty(PropertyName = "c")]
        public int ColumnPosition { get; set; }

        [JsonProperty(PropertyName = "b")]
        public int? AssetId { get; set; }

        [JsonProperty(PropertyName = "n")]
        public int NbOfSlotInParallel { get; set; }

        [JsonProperty(PropertyName = "d")]
        public int Duration { get; }

        [JsonProperty(PropertyName = "e")]
        public double DurationInSlot { get; }

        [JsonProperty(PropertyName = "s")]
        public double StartInSlot { get; set; }

        /// <summary>
        /// Walks the columns in order and appends this slot to the first one with no time overlap,
        /// setting position to that column's index and returning true. With no columns, or when
        /// every column overlaps, it returns false and position equals the number of columns
        /// examined.
        /// </summary>
        internal bool TryInsertIntoColumns(IEnumerable<List<TimeSlotModel>> columns, out int position)
        {
            position = 0;

            foreach (var col in columns)
            {
                // The comparisons are strict, so touching intervals do not overlap. An appointment
                // ending at 10:00 and one starting at 10:00 can share a column.
                if (!col.Any(x =>
                    x.Appointment.EndDateTime > Appointment.StartDateTime &&
                    x.Appointment.StartDateTime < Appointment.EndDateTime))
                {
                    // Fits in here
                    ColumnPosition = position;
                    // Both values receive the column index, so a slot placed in column 2 reports 2
                    // for each.
                    NbOfSlotInParallel = position;
                    col.Add(this);

                    return true;
                }
                ++position;
            }

            return false;
        }

        /// <summary>
        /// Values are written in a fixed order: index, appointment array, column, asset id,
        /// parallel count, duration, duration in slot, start in slot. Any reader that reads by
        /// position depends on that order.
        /// </summary>
        public Array ToArray() => new object[] { Index, Appointment.ToArray(), ColumnPosition, AssetId, NbOfSlotInParallel, Duration, DurationInSlot, StartInSlot};
    }

    public class TimeAppointment
    {
        private readonly Appointment _appointment;
        /// <summary>
        /// Keeps a reference to the appointment, so the start and end setters below change that
        /// appointment itself.
        /// </summary>
        public TimeAppointment(Appointment appointment)
        {
            _appointment = appointment;
            // A missing asset or motive collection stays null. The Select is lazy, so new slot
            // objects are created each time the sequence is enumerated.
            Assets = appointment.Assets?.Select(x => new AppointmentAssetSlot(x));
            Motives = appointment.Motives?.Select(x => new AppointmentMotiveSlot(x));
            // Physician is converted to a string once here, unlike the read-through properties
            // that read the appointment on each access.
            Physician = appointment.Physician?.ToString();
        }

        [JsonProperty(PropertyName = "ed")]
        public DateTime EndDateTime
        {
            get => _appointment.EndDateTime;
            set => _appointment.EndDateTime = value;
        }

        [JsonProperty(PropertyName = "a")]
        public IEnumerable<AppointmentAssetSlot> Assets { get; set; }

        [JsonProperty(PropertyName = "m")]
        public IEnumerable<AppointmentMotiveSlot> Motives { get; set; }

        [JsonProperty(PropertyName = "b")]
        public bool BillReminder => _appointment.BillReminder;

        [JsonProperty(PropertyName = "st")]
        public AppointmentStatus Status => _appointment.Status;

        [JsonProperty(PropertyName = "sd")]
        public DateTime StartDateTime
        {
            get => _appointment.StartDateTime;
            set => _appointment.StartDateTime = value;
        }

        [JsonProperty(PropertyName = "ip")]
        public bool IsPrivate => _appointment.IsPrivate;

        [JsonProperty(PropertyName = "p")]
        public string PhysicianId => _appointment.PhysicianId;

        [JsonProperty(PropertyName = "pn")]
        public string Physician { get; }

        [JsonProperty(PropertyName = "i")]
        public int Id => _appointment.Id;

        [JsonProperty(PropertyName = "s")]
        public string Subject => _appointment.Subject;

        /// <summary>
        /// True for any non-empty description, including one made only of whitespace.
        /// </summary>
        [JsonProperty(PropertyName = "hd")]
        public bool HasDescription => !string.IsNullOrEmpty(_appointment.Description);

        [JsonProperty(PropertyName = "ib")]
        public bool IsBlocked => _appointment.IsBlocked;

        [JsonProperty(PropertyName = "ih")]
        public bool IsAtHome => _appointment.IsAtHome;

        [JsonProperty(PropertyName = "c")]
        public int Count => _appointment.Count;

        [JsonProperty(PropertyName = "ha")]
        public bool HasAsset => _appointment.HasAsset;

        [JsonProperty(PropertyName = "io")]
        public bool IsFromOnline => _appointment.IsFromOnline;

        [JsonProperty(PropertyName = "pa")]
        public int? PatientId => _appointment.PatientId;

        [JsonProperty(PropertyName = "d")]
        public string Description => _appointment.Description;

        /// <summary>
        /// Booleans become 1 or 0, and the start time uses the "H:mm" pattern, so 9:05 has no
        /// leading zero. EndDateTime, PhysicianId, HasAsset, IsFromOnline and Description are not
        /// part of the array.
        /// </summary>
        public Array ToArray() =>
            new object[]
            {
                Assets, Motives, BillReminder ? 1 : 0, Status, StartDateTime.ToString("H:mm"), IsPrivate ? 1 : 0, Physician, Id, Subject, HasDescription ? 1 : 0, IsBlocked ? 1 : 0, IsAtHome ? 1 : 0, Count, PatientId
            };
    }
}
