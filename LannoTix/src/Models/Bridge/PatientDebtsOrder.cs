/*
 * Sort keys for patient debts by date, amount or session, each with a Desc variant.
 */
namespace LannoTix.Models.Bridge
{
    public enum PatientDebtsOrder
    {
        Date,
        DateDesc,
        Amount,
        AmountDesc,
        Session,
        SessionDesc
    }
}
