/*
 * Refresh progress: waiting, in progress, success, or error.
 */
namespace LannoTix.Models.Enums
{
    public enum RefreshState
    {
        Waiting,
        InProgress,
        Success,
        Error
    }
}
