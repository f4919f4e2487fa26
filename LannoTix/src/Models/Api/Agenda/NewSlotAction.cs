/*
 * Choices when creating an agenda slot: a plain slot, one with a patient, or a private one.
 */
namespace LannoTix.Models.Api.Agenda
{
    public enum NewSlotAction
    {
        NewSlot,
        AddPatient,
        AddPrivate
    }
}
