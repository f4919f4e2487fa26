/*
 * Copies the asset id, color and display priority of an appointment-asset relation into a flat
 * slot object. TimeAppointment lists these slot objects in its serialized Assets.
 */
using LannoTix.Models.Db;
using LannoTix.Models.Enums;

namespace LannoTix.Models.Agenda
{
    public class AppointmentAssetSlot
    {
        public AppointmentAssetSlot(AppointmentAssetRelation appointmentAssetRelation)
        {
            AssetId = appointmentAssetRelation.AssetId;
            Color = appointmentAssetRelation.Color;
            DisplayPriority = appointmentAssetRelation.DisplayPriority;
        }

        public int AssetId { get; set; }

        public SlotColor Color { get; set; }

        public int DisplayPriority { get; set; }
    }
}
