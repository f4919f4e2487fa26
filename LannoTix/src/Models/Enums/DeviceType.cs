/*
 * Device form factor: phone or tablet.
 */
namespace LannoTix.Models.Enums
{
    public enum DeviceType
    {
        Phone,
        Tablet
    }
}
