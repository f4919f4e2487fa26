/*
 * Actions applicable to an existing appointment, from adding a patient to reset.
 */
namespace LannoTix.Models.Api
{
    public enum AppointmentAction
    {
        AddPatient,
        DeleteSlot,
        Move,
        Update,
        Cancel,
        Unconfirm,
        Confirm,
        Reset,
    }
}
