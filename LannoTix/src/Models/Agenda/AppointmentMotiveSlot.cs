/*
 * Copies the motive id and color of a motive-appointment relation into a flat slot object.
 * TimeAppointment exposes these slot objects in its Motives sequence.
 */
using LannoTix.Models.Db;
using LannoTix.Models.Enums;

namespace LannoTix.Models.Agenda
{
    public class AppointmentMotiveSlot
    {
        public AppointmentMotiveSlot(MotiveAppointmentRelation motiveAppointmentRelation)
        {
            MotiveId = motiveAppointmentRelation.MotiveId;
            Color = motiveAppointmentRelation.Color;
        }

        public int MotiveId { get; set; }

        public SlotColor Color { get; set; }
    }
}
