/*
 * Client platform: iOS, Android, or AndroidSms.
 */
namespace LannoTix.Models.Enums
{
    public enum ApplicationType
    {
        IOs,
        Android,
        AndroidSms
    }
}
