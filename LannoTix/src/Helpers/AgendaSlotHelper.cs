/*
 * Lays out one day's appointments as agenda blocks. ComputeTimeSlotsForDay clips each appointment
 * to the configured opening hours and measures it in step-sized minute units, and
 * ComputeSlotPosition then spreads overlapping blocks across columns. The first call builds the
 * TimeSlotWrapperModel that the second call consumes, and the hour range and step stay fixed from
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Models;
using LannoTix.Models.Agenda;
using LannoTix.Models.Local;
using Mobile.Core.Annotations;

namespace LannoTix.Helpers
{
    internal class AgendaSlotHelper
    {
        private readonly int _startHour;
        private readonly int _endHour;
        private readonly int _step;

        public AgendaSlotHelper([NotNull] AgendaInfoModel agendaInfo)
        {
            _startHour = agendaInfo.StartHour;
            _endHour = agendaInfo.EndHour;
            _step = agendaInfo.Step;
        }

        [CanBeNull]
        public TimeSlotWrapperModel ComputeTimeSlotsForDay([NotNull] IEnumerable<Appointment> appointments)
        {
            if (!appointments.Any()) return null;
            var date = appointments.First().StartDateTime;
            // Integer division gives the minutes per slot: a step of 4 yields 15, a step of 7
            // yields 8, and a step of 0 throws DivideByZeroException.
            var mathOffsetForStep = 60 / _step;

            // Indexes cover every appointment passed in, including ones on other dates that the
            // loop below skips, so one day's indexes can have gaps.
            var indexCounter = 0;
            foreach (var appointment in appointments)
                appointment.IndexInList = indexCounter++;

            var slotsForDay = new TimeSlotWrapperModel(date);
            var dayStart = new DateTime(date.Year, date.Month, date.Day, _startHour, 0, 0);
            // DateTime cannot take hour 24, so an end hour of 24 is clipped to 23:59 instead.
            var dayEnd = _endHour == 24 ? new DateTime(date.Year, date.Month, date.Day, 23, 59, 00) : new DateTime(date.Year, date.Month, date.Day, _endHour, 0, 0);
            foreach (var appointment in appointments.Where(x => x.StartDateTime.Date == date.Date))
            {
                // Clipping looks at the hour only. With hours 8 to 18, a 7:30 start becomes 8:00
                // and an 18:10 start becomes 18:00.
                var start = appointment.StartDateTime.Hour < _startHour ? dayStart : appointment.StartDateTime.Hour >= _endHour ? dayEnd : appointment.StartDateTime;
                var end = appointment.EndDateTime.Hour >= _endHour ? dayEnd : appointment.EndDateTime.Hour < _startHour ? dayStart : appointment.EndDateTime;
                var duration = (end - start).TotalMinutes;
                // Duration is counted in slot units. With hours 8 to 18 and 15-minute slots, 7:30
                // to 9:00 is clipped to 60 minutes, which gives 4.0 slots.
                var nbSlots = duration / mathOffsetForStep;
                var slot = new TimeSlotModel(appointment, (int)duration, nbSlots) { Index = appointment.IndexInList };
                slotsForDay.TimeSlotModels.Add(slot);
                // This is the fraction of the first slot already gone at the start: 9:20 with
                // 15-minute slots gives 5 / 15, about 0.33.
                slot.StartInSlot = start.Minute % mathOffsetForStep / (double)mathOffsetForStep;
            }

            return slotsForDay;
        }
        
        public void ComputeSlotPosition(IEnumerable<TimeSlotWrapperModel> slotsForDays)
        {
            foreach (var slotsForDay in slotsForDays) 
                ComputeSlotPosition(slotsForDay);
        }
        /// <summary>
        /// Longest blocks are placed first, with ties broken by earlier start, then Status, then
        /// HasAsset. Overlap means strictly intersecting intervals, so a block ending at 10:00 and
        /// one starting at 10:00 never count as parallel.
        /// </summary>
        public void ComputeSlotPosition(TimeSlotWrapperModel slotsForDay)
        {
            if (slotsForDay == null) return;
            
            var slotAlreadyPositioned = new List<TimeSlotModel>();
            var slotColumn = new List<List<TimeSlotModel>> {new List<TimeSlotModel>()};

            var sortedSlots = slotsForDay.TimeSlotModels.OrderByDescending(x => x.Duration)
                .ThenBy(x => x.Appointment.StartDateTime)
                .ThenBy(x => x.Appointment.Status)
                .ThenBy(x => x.Appointment.HasAsset)
                .ToArray();

            for (var index = 0; index < sortedSlots.Length; index++)
            {
                var slot = sortedSlots[index];
                {
                    var columnsCount = slotColumn.Count;
                    if (slot.TryInsertIntoColumns(slotColumn, out int slotColumn1))
                    {
                        var parallelSlot = slotAlreadyPositioned.Where(x => x.Appointment.StartDateTime < slot.Appointment.EndDateTime && x.Appointment.EndDateTime > slot.Appointment.StartDateTime).ToArray();
                        var nbOfSlotInParallel = Math.Max(slot.NbOfSlotInParallel, parallelSlot.Length);
                        Array.ForEach(parallelSlot, x => x.NbOfSlotInParallel = Math.Max(nbOfSlotInParallel, x.NbOfSlotInParallel));
                        slot.NbOfSlotInParallel = nbOfSlotInParallel;
                        slotAlreadyPositioned.Add(slot);
                    }
                    else
                    {
                        // No existing column took the block, so it opens a new one. With two
                        // columns already, it gets position 2 and a parallel count of 2, and any
                        // overlapping placed blocks are raised to at least 2.
                        var newColumn = new List<TimeSlotModel>();
                        {
                            slot.ColumnPosition = columnsCount;
                            slot.NbOfSlotInParallel = columnsCount;
                            newColumn.Add(slot);
                        }
                        slotColumn.Add(newColumn);
                        slotAlreadyPositioned.Where(x => x.Appointment.StartDateTime < slot.Appointment.EndDateTime && x.Appointment.EndDateTime > slot.Appointment.StartDateTime).ToList().ForEach(x => x.NbOfSlotInParallel = Math.Max(columnsCount, x.NbOfSlotInParallel));
                        slotAlreadyPositioned.Add(slot);
                    }
                }
            }
        }
    }
}
