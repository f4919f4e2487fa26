/*
 * Tells which of the two named origins a contact entry comes from.
 */
namespace LannoTix.Models.Api
{
    public enum ContactOrigin
    {
        MonRdvKine,
        MesRevenusKine
    }
}
