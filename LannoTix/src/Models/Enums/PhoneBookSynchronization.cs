/*
 * Phone book sync mode: none, manual, or automatic.
 */
namespace LannoTix.Models.Enums
{
    public enum PhoneBookSynchronization
    {
        None,
        Manual,
        Automatic
    }
}
