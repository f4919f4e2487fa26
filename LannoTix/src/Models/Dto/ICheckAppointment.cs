/*
 * Result of an appointment check: a CheckError reason and its message text.
 */
namespace LannoTix.Models.Dto
{
    public interface ICheckAppointment
    {
        string Message { get; set; }
        CheckError Reason { get; set; }
    }
}
