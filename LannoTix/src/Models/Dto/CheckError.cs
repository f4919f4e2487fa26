/*
 * Outcome codes of an appointment check. Ok sits at value 5, so the default 0 is
 * HasEmptySlotWithAsset, not Ok.
 */
namespace LannoTix.Models.Dto
{
    public enum CheckError
    {
        HasEmptySlotWithAsset,
        HasAppointment,
        HasAppointmentToBeConfirmed,
        HasPrivate,
        HasPrivateToBeConfirmed,
        Ok,
        Duplicate,
        NoSlotAvailable,
        Holiday
    }
}
